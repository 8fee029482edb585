/*
 * An attribute that holds an optional remote name and a default value, both as strings.
 */
using System;

public class AKConfigPropertyInfoAttribute : Attribute
{
    public AKConfigPropertyInfoAttribute()
    { }
    public string RemoteName { get; set; }
    public string DefaultValue { get; set; }
}
