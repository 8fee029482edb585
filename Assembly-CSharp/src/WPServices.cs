/// <summary>
/// Holds no state and does nothing; its only member is an empty public constructor.
/// </summary>
public class WPServices
{

	public WPServices ()
	{
	}
}
