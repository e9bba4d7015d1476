/*
 * Wraps the Unibill billing service for in-app purchases. A lazily created single instance
 * subscribes to the billing callbacks once, reports readiness through IAPReady, and turns
 * completed purchases into game effects such as refilling lives or unlocking all weapons.
 * Entitlement queries like NoAds, UnlimmitedLives and AllWeapons are not cached here; each one is
 * answered live from Unibiller's purchase count for a product id. Every purchase outcome, success
 * or failure, ends by raising OnPurcahseFinished.
 */
using System;
using Unibill;
using UnityEngine;

namespace ColonialDefense {
    public class IAPManager {

        #region Private Statics
        /// <summary>
        /// Product ids that are compared against PurchasableItem.Id in the completion callback and
        /// passed to GetPurchaseCount.
        /// </summary>
        private const string REFILL_LIVES_ID = "RefillLives";
        private const string UNLIMITED_LIVES_ID = "UnlimitedLives";
        private const string NO_ADS_ID = "NoAds";
        private const string PRO_ID = "Pro";
        private const string ALL_WEAPONS = "AllWeapons";
		#endregion

		#region Private Members
		/// <summary>
		/// Created on first access to Instance and kept for the life of the process.
		/// </summary>
		private static IAPManager _instance;
		bool _isRestoringPurcahses;
		/// <summary>
		/// Becomes true only when billing reports SUCCESS, and it is never reset.
		/// </summary>
		bool _canPurcahseItems;
		/// <summary>
		/// Set on the first InitilizeInAppPurchases call, so the Unibiller handlers are attached at
		/// most once.
		/// </summary>
		bool _hasAttemptedIAPStart;
		#endregion

		#region Singleton
		IAPManager() { }
		public static IAPManager Instance {
			get {
				if (_instance == null)
					_instance = new IAPManager();
				return _instance;
			}
		}
		#endregion

        #region Events
        public event Action OnPurcahseFinished;
		public event Action IAPReady;
		#endregion

        #region UNIBILL IIAP API

        #region getters
        /// <summary>
        /// Pro includes the no-ads entitlement, so owning either product turns ads off.
        /// </summary>
        public bool NoAds {
			get {
				return HasPurcahsedNoAds || HasPurcahsedPro;
			}
		}

		public bool UnlimmitedLives {
			get {
				return HasPurcahsedUnlimitedLives || HasPurcahsedPro;
			}
		}

        /// <summary>
        /// Unlike the getters above, Pro does not grant this; only the AllWeapons product counts.
        /// </summary>
        public bool AllWeapons {
            get {
                return HasPurcahsedAllWeapons;
            }
        }
		#endregion

		#region public API

		/// <summary>
		/// This is always the negation of UnlimmitedLives: once unlimited lives or Pro is owned,
		/// lives are not offered for sale.
		/// </summary>
		public bool CanPurchaseLives() {
			if ( HasPurcahsedUnlimitedLives || HasPurcahsedPro ) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// The first call hooks the three Unibiller events and calls Initialise. Later calls only
		/// raise IAPReady again if billing already succeeded, so a listener that subscribes late is
		/// still notified.
		/// </summary>
		public void InitilizeInAppPurchases() {
			if ( _hasAttemptedIAPStart ) {
				if(_canPurcahseItems && IAPReady != null) {
					IAPReady();
				}
				return;
			}
			_hasAttemptedIAPStart = true;
			Unibiller.onBillerReady += OnBillerReady;
			Unibiller.onPurchaseComplete += OnPurcahseCompleated;
			Unibiller.onPurchaseFailed += OnPurchaseFailed;
			Unibiller.Initialise();
		}
		#endregion

        #region callbacks
        /// <summary>
        /// Only SUCCESS enables purchasing and raises IAPReady. The other states leave
        /// _canPurcahseItems false, so later InitilizeInAppPurchases calls stay silent as well.
        /// </summary>
        void OnBillerReady(UnibillState state) {
            switch ( state ) {
                case UnibillState.SUCCESS:
                    _canPurcahseItems = true;
                    CheckThatAllArePurchaseable();
                    if(IAPReady != null) {
                    	IAPReady();
                    }
                    break;
                case UnibillState.SUCCESS_WITH_ERRORS:
                    break;
                case UnibillState.CRITICAL_ERROR:
                    break;
            }
        }

        void CheckThatAllArePurchaseable() {
            foreach (PurchasableItem item in Unibiller.AllPurchasableItems) {
                if ( !item.AvailableToPurchase ) {
                    continue;
                }
            }
        }

        /// <summary>
        /// Maps the purchased product id to its effect. Refill, unlimited lives and Pro all refill
        /// lives at once, AllWeapons unlocks weapons through PlayerProgressTracker, and NoAds needs
        /// no action because ownership is read from the purchase count. Unknown ids have no effect
        /// but still raise OnPurcahseFinished.
        /// </summary>
        void OnPurcahseCompleated(PurchasableItem item) {
            switch ( item.Id ) {
                case REFILL_LIVES_ID:
                    LiveTracker.Instance.RefillLives();
                    break;
                case UNLIMITED_LIVES_ID:
                    LiveTracker.Instance.RefillLives();
                    break;
                case PRO_ID:
                    LiveTracker.Instance.RefillLives();
                    break;
                case NO_ADS_ID:
                    break;
                case ALL_WEAPONS:
                    PlayerProgressTracker.Instance.UnlockAllWeapons();
                    break;
            }

            if ( OnPurcahseFinished != null ) {
                OnPurcahseFinished();
            }
        }

        /// <summary>
        /// Failure raises the same event as success, so a listener cannot tell the two outcomes
        /// apart from the event alone.
        /// </summary>
        void OnPurchaseFailed(PurchasableItem item) {
            if ( OnPurcahseFinished != null ) {
                OnPurcahseFinished();
            }
        }

        void OnPurcahseDefered() {
            if ( OnPurcahseFinished != null ) {
                OnPurcahseFinished();
            }
        }
        #endregion

        #region CROSS-PLATFORM STORE API
        public void RestorePurchases() {
            _isRestoringPurcahses = true;
            Unibiller.restoreTransactions();
            _isRestoringPurcahses = false;
        }
		#endregion

		#region Purchase detection
     
		/// <summary>
		/// Any purchase count above zero counts as owned. Each read queries Unibiller again.
		/// </summary>
		bool HasPurcahsedUnlimitedLives {
			get {
				return (Unibiller.GetPurchaseCount(UNLIMITED_LIVES_ID) > 0);
			}
		}

		bool HasPurcahsedNoAds {
			get {
				return (Unibiller.GetPurchaseCount(NO_ADS_ID) > 0);
			}
		}

		bool HasPurcahsedPro {
			get {
				return (Unibiller.GetPurchaseCount(PRO_ID) > 0);
			}
		}

        bool HasPurcahsedAllWeapons {
            get {
                return (Unibiller.GetPurchaseCount(ALL_WEAPONS) > 0);
            }
        }
		#endregion
		#endregion
	}
}
