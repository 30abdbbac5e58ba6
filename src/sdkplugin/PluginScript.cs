/*
 * Hands a share to the Java-side utility class: the type and page as their enum values, the
 * text lines as a string array.
 */
using UnityEngine;
using System.Collections.Generic;

namespace sdkplugin
{

public class PluginScript
{
	public static void setShare(PluginBridge.SHARE_TYPE type, PluginBridge.SHARE_PAGE page, List<string> text){
		AndroidJavaClass jclass = new AndroidJavaClass ("com.lordato.util.ToolUtils");
		jclass.CallStatic("setShare", (int)type, (int)page, text.ToArray());
	}
}
}
