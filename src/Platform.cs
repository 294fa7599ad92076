// The devices the game tells apart; Editor is running without a device (mouse and keys, no touch
// screen).
public enum Platform
{
	Editor,
	iPhone,
	iPhoneRetina,
	iPad,
	iPadRetina,
	Android
}
