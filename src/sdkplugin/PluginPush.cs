/*
 * A thin wrapper that forwards push start, stop, alias and tag calls unchanged to the AnySDKPush
 * singleton. Its own lazily created singleton holds no state.
 */
using UnityEngine;
using System.Collections.Generic;
using anysdk;




namespace sdkplugin
{

public class PluginPush
{
    // 推送插件实例
    private static PluginPush _instance;

    //获取推送插件实例
    public static PluginPush getInstance()
    {
		if (_instance == null) {
			_instance = new PluginPush();
		}
        return _instance;
    }

	public void startPush(){
		
		AnySDKPush.getInstance().startPush();
		
	}
	
	public void closePush(){
		AnySDKPush.getInstance().closePush();
	}
	

	public void setAlias(string alias){
		AnySDKPush.getInstance().setAlias(alias);
		
	}
	
	/// <summary>
	/// No arguments are checked here, so null aliases or tag lists reach AnySDKPush as given.
	/// </summary>
	public void delAlias(string alias){
		AnySDKPush.getInstance().delAlias(alias); 
	}
	
	public void setTags(List<string> tags){
		AnySDKPush.getInstance().setTags(tags); 
	}
	
	public void delTags(List<string> tags){
		AnySDKPush.getInstance().delTags(tags); 
	}
}
}
