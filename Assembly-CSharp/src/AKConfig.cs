using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of a settings class: fields and properties marked [AKConfigPropertyInfo] take their
/// DefaultValue on construction and can be overwritten from the FMP server's settings.
/// </summary>
public abstract class AKConfig
{
    protected AKConfig()
    {
        foreach (var member in ConfigMembers())
        {
            var info = (AKConfigPropertyInfoAttribute)Attribute.GetCustomAttribute(member, typeof(AKConfigPropertyInfoAttribute));
            if (info.DefaultValue != null && !TrySetValue(member, info.DefaultValue))
                Debug.LogWarning("AKConfig: bad default value for " + member.Name);
        }
    }

    /// <summary>
    /// Downloads the settings and sets each marked member whose name (RemoteName where set) is a
    /// key of the JSON object. A failed or timed-out download changes nothing and is only logged.
    /// onComplete (may be null) is called at the end either way.
    /// </summary>
    public void LoadRemoteData(FMPClient fmp, double timeout, Action onComplete)
    {
        try
        {
            string json = null;
            if (!fmp.DownloadConfig(timeout, text => json = text))
            {
                Debug.LogWarning("AKConfig.LoadRemoteData(): timed out");
            }
            else
            {
                var values = AKJson.Decode(json) as IDictionary;
                if (values == null)
                    throw new FormatException("the settings are not a JSON object");

                foreach (var member in ConfigMembers())
                {
                    var info = (AKConfigPropertyInfoAttribute)Attribute.GetCustomAttribute(member, typeof(AKConfigPropertyInfoAttribute));
                    string name = string.IsNullOrEmpty(info.RemoteName) ? member.Name : info.RemoteName;
                    if (values.Contains(name) && !TrySetValue(member, values[name]))
                        Debug.LogWarning("AKConfig.LoadRemoteData(): skipped " + name);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("AKConfig.LoadRemoteData(): " + ex);
        }

        if (onComplete != null)
            onComplete();
    }

    List<MemberInfo> ConfigMembers()
    {
        var members = new List<MemberInfo>();
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (var field in GetType().GetFields(flags))
        {
            if (field.IsDefined(typeof(AKConfigPropertyInfoAttribute), true) && !field.IsInitOnly)
                members.Add(field);
        }
        foreach (var property in GetType().GetProperties(flags))
        {
            if (property.IsDefined(typeof(AKConfigPropertyInfoAttribute), true) && property.CanWrite)
                members.Add(property);
        }
        return members;
    }

    /// <summary>
    /// Converts the value's invariant string form (JSON text for objects and arrays) to the
    /// member's type and sets it; false when the value is null or does not convert.
    /// </summary>
    bool TrySetValue(MemberInfo member, object value)
    {
        if (value == null)
            return false;
        string text = value is IEnumerable && !(value is string)
            ? AKJson.Encode(value)
            : Convert.ToString(value, CultureInfo.InvariantCulture);

        var field = member as FieldInfo;
        var property = member as PropertyInfo;
        try
        {
            var converted = Convert.ChangeType(text, field != null ? field.FieldType : property.PropertyType, CultureInfo.InvariantCulture);
            if (field != null)
                field.SetValue(this, converted);
            else
                property.SetValue(this, converted, null);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
