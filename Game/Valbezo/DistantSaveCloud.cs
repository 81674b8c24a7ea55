/*
 * Lazily created singleton that passes cloud save calls (initialize, access check, fetch and send)
 * to a driver. Each call does nothing when no driver is set. The constructor runs nothing, so
 * Initialize reaches the driver only when it is called explicitly.
 */
using UnityEngine;

namespace Valbezo
{
    public class DistantSaveCloud
    {
        DistantSaveCloudDriver _driver;

        public DistantSaveCloud()
        {

        }

        static DistantSaveCloud _instance = null;
        public static DistantSaveCloud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DistantSaveCloud();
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

        public void CheckAccess()
        {
            if (_driver != null)
            {
                _driver.CheckAccess();
            }
        }

        /// <summary>
        /// Results, if any, come back through the driver, because these methods return nothing
        /// themselves.
        /// </summary>
        public void GetDistantSave()
        {
            if (_driver != null)
            {
                _driver.GetDistantSave();
            }
        }

        public void SendDistantSave()
        {
            if (_driver != null)
            {
                _driver.SendDistantSave();
            }
        }
    }
}
