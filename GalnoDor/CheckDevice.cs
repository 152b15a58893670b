using UnityEngine;

public class CheckDevice
{
	public  bool isNewDevice ()
	{
		//IPhone to test: https://www.everymac.com/mac-answers/snow-leopard-mac-faq/ios-os-faq-how-to-tell-iphone-device-name.html
		float apiLevel;
		string osName = SystemInfo.operatingSystem;
		// Takes the first word of the OS string to find the platform; iOS devices are always
		// accepted.
		string os = osName.Split(' ')[0];
		if (os == "iPhone") //if it's an Apple device
		{
		}
		else if (os == "iOS") //if it's an Apple device
		{ 
		}
		else if (os == "Android") //if it's an android device
		{ 
			// Takes the first two characters after the first dash as the API level; a string
			// without a dash or shorter there throws.
			apiLevel = float.Parse ( osName.Split('-')[1].Substring (0, 2) );
			//only the latests android versions are going to support the app
			if(apiLevel<24)
				return false;
		}
		return true;
	}
}
