// Stand-in for the publisher's ad SDK, which is not rebuilt: an interstitial is a log line, and the
// viewer's answer goes back to the named object as the JSON that GameController.FzInertADResult reads.
using UnityEngine;

namespace com.apptutti.ad
{
    public class SuperSDK
    {
        /// <summary>Whether the viewer clicks the next ad; the host's input or a test sets it.</summary>
        public static bool clickNextAd;
        static readonly SuperSDK instance = new SuperSDK();

        public static SuperSDK getInstance()
        {
            return instance;
        }

        public void instl(string objectName)
        {
            string state = clickNextAd ? "click" : "close";
            clickNextAd = false;
            Debug.Log("Ad: interstitial shown, the viewer's answer: " + state);
            GameObject receiver = objectName == "null" ? null : GameObject.Find(objectName);
            if (receiver != null)
            {
                receiver.SendMessage("FzInertADResult", "{\"result\":true,\"state\":\"" + state + "\"}");
            }
        }
    }
}
