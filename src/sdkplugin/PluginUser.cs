/*
 * The user plugin's singleton; getChannelId answers the channel id from the Java-side utility
 * class, as PluginBridge.getChannelId reads it.
 */

namespace sdkplugin
{

public class PluginUser
{
    private static PluginUser _instance;

    public static PluginUser getInstance()
    {
		if (_instance == null) {
			_instance = new PluginUser();
		}
        return _instance;
    }

	public string getChannelId(){
		return PluginBridge.getChannelId();
	}
}
}
