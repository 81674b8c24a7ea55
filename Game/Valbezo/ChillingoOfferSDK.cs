/*
 * Wraps a bubble-offer driver behind a lazily created singleton. Each public call goes to the
 * driver only when one is set and otherwise does nothing. The constructor runs Initialize itself,
 * so Instance returns an already initialized object.
 */
using UnityEngine;

namespace Valbezo
{
    public class ChillingoOfferSDK : IAdsBubbleProvider
    {
        ChillingoOfferSDKDriver _driver;

        public ChillingoOfferSDK()
        {
            _driver = null;

            Initialize();
        }

        static ChillingoOfferSDK _instance = null;
        /// <summary>
        /// Created on first read, without locking.
        /// </summary>
        public static ChillingoOfferSDK Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ChillingoOfferSDK();
                }
                return _instance;
            }
        }

        public void Initialize()
        {
            if (_driver != null)
            {
                _driver.Initialize();
            }
        }

        public void ShowBubbles()
        {
            if (_driver != null)
            {
                _driver.ShowBubbles();
            }
        }

        public void HideBubbles()
        {
            if (_driver != null)
            {
                _driver.HideBubbles();
            }
        }
    }
}
