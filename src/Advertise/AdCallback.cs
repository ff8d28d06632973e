/*
 * Holds the most recently available ad for one tracked format, as reported by SDK request
 * callbacks, and starts it on demand.
 */
using FyberPlugin;
using UnityEngine;

namespace Advertise
{
    public class AdCallback : RequestCallback
    {
        Ad _adUnit;
        AdFormat _trackedAd;

        public AdCallback(AdFormat format)
        {
            _trackedAd = format;
        }

        public bool IsAvailable()
        {
            return _adUnit != null;
        }

        public void OnAdAvailable(Ad ad)
        {
            // Callbacks for other formats are ignored, so each instance tracks only its
            // constructor's format.
            if (ad.AdFormat == _trackedAd)
            {
                _adUnit = ad;
            }
        }

        public void OnAdNotAvailable(AdFormat adFormat)
        {
            if (adFormat == _trackedAd)
            {
                _adUnit = null;
            }
        }

        /// <summary>
        /// Errors are only logged; a previously cached ad stays available.
        /// </summary>
        public void OnRequestError(RequestError error)
        {
            Debug.Log("AD_CALLBACK ERR::" + error.Description);
        }

        public bool Run()
        {
            if (_adUnit == null)
            {
                Debug.LogFormat("ad {0} unavailable", _trackedAd.ToString());
                return false;
            }

            _adUnit.Start();
            // Clearing after starting means each cached ad is shown at most once, and IsAvailable
            // reports false until a new request succeeds.
            _adUnit = null;
            return true;
        }
    }
}
