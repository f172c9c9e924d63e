// Stand-in for the MobileAppTracker SDK (namespace MATSDK): a tracker that measures, sends and records nothing.
using UnityEngine;

namespace MATSDK
{
    public class MATDelegate : MonoBehaviour
    {
    }

    public class MATEvent
    {
        readonly string _name;
        public int? quantity;
        public double? revenue;
        public string currencyCode;
        public string advertiserRefId;
        public string receipt;
        public string receiptSignature;

        public MATEvent(string name)
        {
            _name = name;
        }
    }

    public static class MATBinding
    {
        /// <summary>
        /// Empty here, like every MATBinding method in this stub, whereas the SDK's Init starts its
        /// native tracker with these keys.
        /// </summary>
        public static void Init(string advertiserId, string conversionKey)
        {
        }

        public static void SetDelegate(bool enable)
        {
        }

        public static void SetFacebookEventLogging(bool enable, bool limit)
        {
        }

        public static void SetDeepLink(string deepLinkUrl)
        {
        }

        public static void MeasureSession()
        {
        }

        public static void MeasureEvent(MATEvent matEvent)
        {
        }
    }
}
