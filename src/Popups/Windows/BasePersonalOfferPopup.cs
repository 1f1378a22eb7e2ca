/*
 * Shows a personal payment promo offer. On init it takes the current promo from PaymentManager,
 * loads the payment items to display, marks the promo as opened, and sets up the optional sun-ray
 * rotation, star particles and a TimeTickerUtility. Subclasses wire their own fields through
 * InitTimerField, SetPriceTextField, CrossOutText and BuyItem. Once the popup has fully opened,
 * the ticker runs TimerTickHandler, which refreshes the countdown and closes the popup when the
 * promo is no longer active. Closing without a successful purchase either cancels the promo or,
 * for flash-sale data, notifies the server.
 */
using System;
using System.Collections.Generic;
using Localization;
using Payments;
using Popups.Data;
using Popups.Data.Offers;
using UnityEngine;

namespace Popups.Windows
{
	public class BasePersonalOfferPopup : BasePopup
	{
		private tk2dTextMesh _timerValueText;
		protected GameObject _timerGameObject;

		private TimeTickerUtility _timerUtility;
		protected PersonalPaymentPromo _currentPromo;

		protected List<PaymentItem> _currentPaymentItems;

		private Transform _rotatingRays;
		private bool _enableRotating;

		/// <summary>
		/// Set only by ItemBought; while it is true, CloseItemClickHandler skips both the promo
		/// cancellation and the flash-sale close request.
		/// </summary>
		private bool _itemBoughtFlag;

		public override void InitPopupContent (PopupData popupData)
		{		
			base.InitPopupContent (popupData);

			_itemBoughtFlag = false;
		
			Transform closeTrans = transform.Find ("CloseButton");
			if (closeTrans != null)
			{
				InitCustomCloseItem (closeTrans.GetComponent<tk2dUIItem> ());
			}

			_currentPromo = PaymentManager.instance.personalPromo;
			if (_currentPromo != null)
			{
				// The item list stays null when there is no promo; PopupCompletelyOpened closes
				// the popup only for an empty, non-null list.
				_currentPaymentItems = PaymentManager.instance.activeMenu.GetPromoItemsForDisplay (_currentPromo.id, _currentPromo.inFlashState);
				PaymentManager.instance.MarkPersonalPromoAsOpened ();
			}
		
		
		
		
			_rotatingRays = this.transform.Find ("Offer1/Static/SunRays");
			_enableRotating = (_rotatingRays != null);


			try
			{
				// Find returns null when the effect path is absent, so the .gameObject access
				// throws; the catch below turns that into a log line instead of an init failure.
				ParticleSystem starParticles = transform.Find ("Offer1/Static/Effects/Stars").gameObject.particleSystem;
				starParticles.renderer.sortingLayerName = "Popups";
				starParticles.renderer.sortingOrder = GetEffectParticlesOrder ();
			}
			catch (NullReferenceException)
			{
				Debug.Log ("No effects particles found");
			}

			_timerUtility = gameObject.AddComponent<TimeTickerUtility> ();
			_timerUtility.InitTicker (false);
			_timerUtility.AddTickCallback (TimerTickHandler);

		}

		public override void PopupCompletelyOpened ()
		{
			base.PopupCompletelyOpened ();
			if (_currentPaymentItems != null && _currentPaymentItems.Count == 0)
			{
				Debug.LogWarning ("No payment items for popup. Closing");
				CloseItemClickHandler ();
				return;
			}

			// The ticker starts only after the empty-items check, so a popup that closes here
			// never ticks.
			_timerUtility.StartTick (1);
		}
		
		protected virtual int GetEffectParticlesOrder ()
		{
			return 0;
		}

		private void Update ()
		{
			if (_enableRotating)
			{
				Quaternion tempRot = _rotatingRays.rotation;

				Vector3 eulerAngles = tempRot.eulerAngles;
			
				// Turns the rays clockwise by 0.05 degrees per frame, so the speed follows the
				// frame rate: at 60 fps that is 3 degrees per second.
				eulerAngles.z -= 0.05f;
			
				tempRot.eulerAngles = eulerAngles;

				_rotatingRays.rotation = tempRot;
			}
		}

		/// <summary>
		/// If the promo is already inactive, the immediate TimerTickHandler call stops
		/// _timerUtility and closes the popup, so this must run after InitPopupContent has added
		/// the ticker. Nothing happens when there is no promo.
		/// </summary>
		protected void InitTimerField (GameObject timerWholeContainer, tk2dTextMesh timerValueTextField)
		{
			if (_currentPromo != null)
			{
				if (_currentPromo.timed)
				{
					_timerValueText = timerValueTextField;
					_timerGameObject = timerWholeContainer;

					_timerGameObject.SetActive (true);
					TimerTickHandler (0);
				}
				else
				{
					timerWholeContainer.SetActive (false);
				}
			}
		}

		private void TimerTickHandler (int count)
		{
			// Each tick rewrites the remaining time. Once the promo ends, the ticker is stopped
			// before TimeIsUp so that no further ticks repeat the close.
			if (_currentPromo != null && _currentPromo.IsActive ())
			{
				if (_timerValueText != null)
				{
					_timerValueText.text = _currentPromo.GetTimeLeftString ();
				}
			}
			else
			{
				_timerUtility.StopTick ();

				if (_timerGameObject != null)
				{
					_timerGameObject.SetActive (false);
				}
				TimeIsUp ();
			}
		}

		protected virtual void TimeIsUp ()
		{
			Debug.LogWarning ("Timed popup time is up!");
			CloseItemClickHandler ();
		}

		protected tk2dTextMesh GetTf (string path)
		{ 
			Transform tfTransform = transform.Find (path);
			if (tfTransform != null)
			{
				return tfTransform.GetComponent<tk2dTextMesh> ();
			}
			return null;
		}

		/// <summary>
		/// Without a ScalingTextMesh, the text is written directly, maxChars is raised to its
		/// length so tk2d does not cut it, and ForceBuild rebuilds the mesh now. With a scaler, the
		/// formatted string is handed to it instead.
		/// </summary>
		protected void SetPriceTextField (tk2dTextMesh targetText, float priceValue, string separator = ",", string prefix = "")
		{
			ScalingTextMesh scaler = targetText.gameObject.GetComponent<ScalingTextMesh> ();
			if (scaler == null)
			{
				targetText.text = prefix + StringUtils.GetStringWithSeparator (priceValue, 3, separator);
				targetText.maxChars = targetText.text.Length;
				targetText.ForceBuild ();
			}
			else
			{
				scaler.SetScaledText (prefix + StringUtils.GetStringWithSeparator (priceValue, 3, separator));
			}
		}

		protected void CrossOutText (tk2dTextMesh textField, tk2dSlicedSprite crossLine)
		{
			Vector2 crossLineSideSize = crossLine.dimensions;

			float widthOfText = textField.renderer.bounds.size.x;

			// The line is 10% wider than the rendered text, and dividing by the sprite's texel
			// width turns that world width into sliced-sprite dimensions: text 2.0 wide with texel
			// width 0.01 gives 2.2 / 0.01 = 220.
			float lineWidth = widthOfText * 1.1f;

			crossLineSideSize.x = (lineWidth / crossLine.CurrentSprite.texelSize.x);

			crossLine.dimensions = crossLineSideSize;

			//Корректируем локацию
			crossLine.transform.SetGlobalX (textField.transform.position.x);
		}

		protected void BuyItem (PaymentItem itemToBuy)
		{
			Debug.LogWarning ("Buy item request time: " + Time.realtimeSinceStartup);
			PaymentManager.instance.PurchaseItem (itemToBuy, ItemBought);
		}

		protected void ItemBought (bool success)
		{
			Debug.Log ("BuyCallback Got: " + success + ", time: " + Time.realtimeSinceStartup);
			_itemBoughtFlag = success;
			if (success == true)
			{
				if (PaymentManager.instance.personalPromo != null)
				{
					PaymentManager.instance.personalPromo.CountBuyEvent ();
				}
			
				CloseItemClickHandler ();
			}
		}

		protected override void CloseItemClickHandler ()
		{
			// Example: closing a timed offer unbought cancels the still-active promo and, if it is
			// in flash state, opens the flash-sale popup; closing that flash-sale popup sends
			// FlashSaleCloseRequest instead.
			if (_itemBoughtFlag == false)
			{
				if (!(popupData is FlashSalePopupData))
				{
					_currentPromo = PaymentManager.instance.personalPromo;
					if (_currentPromo != null && _currentPromo.IsActive ())
					{
						_currentPromo.PromoOfferCancelled ();

						if (_currentPromo.inFlashState)
						{
							OfferPopupCreator.OpenFlashSalePopup ();
						}
					}
				}
				else
				{
					ServerConnector.instance.SendRequest (new FlashSaleCloseRequest ());
				}
				
			}

			base.CloseItemClickHandler ();
		}
	}
}
