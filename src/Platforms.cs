// The device the game runs on: an Android build; the rest follows from it.
public static class Platforms
{
	public static Platform platform = Platform.Android;
	
	public static bool IsRetina
	{
		get { return Platform.iPhoneRetina == platform || Platform.iPadRetina == platform; }
	}
	
	public static bool IsiPad
	{
		get { return Platform.iPad == platform || Platform.iPadRetina == platform; }
	}
}
