/*
 * Routes a purchase request either to the pay wrapper through PluginBridge or to the first AnySDK
 * pay plugin. On its first call, getInstance builds the singleton and the static iapItems table,
 * which maps each game product id to three channel-specific codes. payForProduct fills a string
 * map from its arguments and rewrites the product id or name for certain channel ids. It also
 * records the order id in mServerorderId for getServerOrderId, then picks the pay path.
 */
using UnityEngine;
using System.Collections.Generic;
using anysdk;




namespace sdkplugin
{



/// <summary>
/// Holds one product's three alternative codes, one for each channel that needs its own id.
/// </summary>
public class IAPItem
{
    public IAPItem(string xiaomiId,string kupaiId,string lianxiangId){
        this.productXiaoMiId = xiaomiId;
        this.productKuPaiId = kupaiId;
        this.productLianXiangId = lianxiangId;
		
    }
    public string productXiaoMiId  { get; set; }
    public string productKuPaiId { get; set; }
    public string productLianXiangId { get; set; }
}

public class PluginPay
{
	/// <summary>
	/// Null until the first payForProduct call; after that, it holds the order id from the most
	/// recent call.
	/// </summary>
	private string mServerorderId;

	public string getServerOrderId() {
		return mServerorderId;
	}
	
    private static PluginPay _instance;

	static Dictionary<string,IAPItem> iapItems;
	
    public static PluginPay getInstance()
    {
		if (_instance == null) {
			_instance = new PluginPay();
			// Runs only when the first instance is created, so the table is built once and later
			// getInstance calls reuse it.
			initOppoItem();
		}
		
        return _instance;
    }

    // pay for product
    public void payForProduct(string serverOrderId,
        string productID, string productName, string productPrice, 
        string roleId, string roleName, string roleGrade, string roleBalance, 
        bool paytype)
    {
		  
		
		Dictionary<string,string> unityaMaps=new Dictionary<string, string>();
		
		
		mServerorderId = serverOrderId;
		unityaMaps["Product_Price"] = productPrice;
		unityaMaps["Product_Id"] = productID;
		unityaMaps["Product_Name"] = productName; 
		
		
		// Server_Id and Product_Count are always "1", and EXT repeats the server order id.
		unityaMaps["Server_Id"] = "1";
		unityaMaps["Product_Count"] = "1";
		unityaMaps["Role_Id"] = roleId;
		unityaMaps["Role_Name"] = roleName;
		unityaMaps["Role_Grade"] = roleGrade;
		unityaMaps["Role_Balance"] = roleBalance;
		unityaMaps["EXT"] = mServerorderId;
		string channelId = PluginUser.getInstance().getChannelId();
		// These channel ids need productID to be a key of iapItems, or the lookup throws
		// KeyNotFoundException. For example, productID "gold_02" on channel "000078" sends
		// Product_Id "2". channelId must also be non-null for these Equals calls.
		if(channelId.Equals("000066")){
			
			PluginBridge.Log("pay channel xiaomi");
			unityaMaps["Product_Id"] = iapItems[productID].productXiaoMiId;
		}else if(channelId.Equals("000078")){
			
			PluginBridge.Log("pay channel kupai");
			unityaMaps["Product_Id"] = iapItems[productID].productKuPaiId;
		}else if(channelId.Equals("000020")){
			
			PluginBridge.Log("pay channel oppo");
			// This channel keeps the original product id and gets temName prefixed to the product
			// name.
			string temName = "个";
			unityaMaps["Product_Name"] = temName + productName;
		}else if(channelId.Equals("000994")|| channelId.Equals("000016")){
			PluginBridge.Log("pay channel lenvon");
			unityaMaps["Product_Id"] = iapItems[productID].productLianXiangId;
		}
		
		Debug.Log("channelId:"+channelId+",orderId:"+
											unityaMaps["EXT"]+",productID:"+
											unityaMaps["Product_Id"]+",productName:"+
											unityaMaps["Product_Name"]+",productPrice:"+
											unityaMaps["Product_Price"]+",roleId:"+
											unityaMaps["Role_Id"]+",roleName:"+
											unityaMaps["Role_Name"]+",roleGrade:"+
											unityaMaps["Role_Grade"]+",roleBalance:"+
											unityaMaps["Role_Balance"]);
		
		// Both PluginBridge.purchaseProduct paths receive the original productID and productName,
		// so the channel remapping above only reaches AnySDK.
		if(paytype){
			Debug.Log("paytype1");
			//使用自有支付plugin
			PluginBridge.purchaseProduct(mServerorderId,productID,productName,productPrice);
		}else{
			Debug.Log("paytype2");
			if(channelId.Equals("000255")){
				PluginBridge.purchaseProduct(mServerorderId,productID,productName,productPrice);
			}else{
				//使用anysdk支付
				List<string> list =  AnySDKIAP.getInstance().getPluginId();
				// With no AnySDK pay plugin listed the call does nothing; otherwise the first
				// listed plugin is used.
				if (list.Count > 0) {
						AnySDKIAP.getInstance().payForProduct(unityaMaps, list[0]);
				}
			}
		}
	}
	
	 /// <summary>
	 /// Replaces iapItems with a fresh table on each call. Each key is a game product id, and its
	 /// IAPItem holds that product's productXiaoMiId, productKuPaiId and productLianXiangId in that
	 /// order.
	 /// </summary>
	 public static void initOppoItem(){
        iapItems = new Dictionary<string , IAPItem>();
        iapItems.Add("gold_01", new IAPItem("com.fendelia.quanmintiantuan.mi.001", "1", "3475"));
		iapItems.Add("gold_02", new IAPItem("com.fendelia.quanmintiantuan.mi.002", "2", "3476"));
		iapItems.Add("gold_03", new IAPItem("com.fendelia.quanmintiantuan.mi.003", "3", "3477"));
		iapItems.Add("gold_04", new IAPItem("com.fendelia.quanmintiantuan.mi.004", "4", "3478"));
		iapItems.Add("diamond_01", new IAPItem("com.fendelia.quanmintiantuan.mi.005", "5", "3479"));
		iapItems.Add("diamond_02", new IAPItem("com.fendelia.quanmintiantuan.mi.006", "6", "3480"));
		iapItems.Add("diamond_03", new IAPItem("com.fendelia.quanmintiantuan.mi.007", "7", "3481"));
		iapItems.Add("diamond_04", new IAPItem("com.fendelia.quanmintiantuan.mi.008", "8", "3482"));
		iapItems.Add("beginner_package_01", new IAPItem("com.fendelia.quanmintiantuan.mi.009", "9", "3483"));
		iapItems.Add("beginner_package_02", new IAPItem("com.fendelia.quanmintiantuan.mi.010", "10", "3484"));
		iapItems.Add("subscribe_01", new IAPItem("com.fendelia.quanmintiantuan.mi.011", "11", "3485"));
		iapItems.Add("subscribe_02", new IAPItem("com.fendelia.quanmintiantuan.mi.012", "12", "3486"));
		iapItems.Add("headphone_01", new IAPItem("com.fendelia.quanmintiantuan.mi.013", "13", "3487"));
		iapItems.Add("force_clear_01", new IAPItem("com.fendelia.quanmintiantuan.mi.014", "14", "3488"));
		iapItems.Add("gold_05", new IAPItem("com.fendelia.quanmintiantuan.mi.015", "15", "3489"));
		iapItems.Add("gold_06", new IAPItem("com.fendelia.quanmintiantuan.mi.016", "16", "3490"));
		iapItems.Add("diamond_05", new IAPItem("com.fendelia.quanmintiantuan.mi.017", "17", "3491"));
		iapItems.Add("diamond_06", new IAPItem("com.fendelia.quanmintiantuan.mi.018", "18", "3492"));
		iapItems.Add("diamond_07", new IAPItem("com.fendelia.quanmintiantuan.mi.019", "19", "3493"));
		iapItems.Add("diamond_08", new IAPItem("com.fendelia.quanmintiantuan.mi.020", "20", "3494"));
    }
}
}
