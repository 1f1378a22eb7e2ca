/*
 * Extends the promotion with a per-player duration, a purchase limit and an optional flash sale.
 * The end time is the start time plus promoTime. The start time stays 0 until CorrectPromoStart
 * supplies one. The promo stays active only while time remains and purchases stay below the
 * target.
 */
using System;
using System.Collections;
using UnityEngine;
using Payments;

namespace Payments
{
    public class PersonalPaymentPromo : PaymentPromo
    {
        string _saleType;
        int _targetBuyCount;
        int _currentBuyCount;
        bool _hasFlashSale;
        bool _inFlashState;
        int _promoTime;
        bool _initFlashSale;


        public PersonalPaymentPromo()
            :base()
        {}

        public int buyCount { get { return _currentBuyCount; } }

        public bool hasFlashSale { get { return _hasFlashSale; } }
        public bool inFlashState { get { return _inFlashState; } }

        public string saleType { get { return _saleType; } }

        public override void ReadFromHash(Hashtable data)
        {
            base.ReadFromHash(data);
            _saleType = Convert.ToString( data["saleType"] );
            _startTime = 0;
            _promoTime = Convert.ToInt32( data["promoTime"] );
            _endTime = _startTime + _promoTime;
            _targetBuyCount = Convert.ToInt32( data["buyCount"] );
            _currentBuyCount = 0;
            _initFlashSale = Convert.ToBoolean( data["hasFlash"] );
        }

        /// <summary>
        /// Example: a promoTime of 3600 and a startValue of 1000 give an end time of 4600.
        /// </summary>
        public void CorrectPromoStart(int startValue){
            _startTime = startValue;
            _endTime = _startTime + _promoTime;
        }

        /// <summary>
        /// A missing buyCount reads as 0, so such a promo is never active.
        /// </summary>
        public override bool IsActive()
        {
            return base.IsActive() && _currentBuyCount < _targetBuyCount;
        }

        /// <summary>
        /// The data's hasFlash flag gates this call: without it, the flag is forced to false
        /// whatever value is passed. The log shows the value from before the change.
        /// </summary>
        public void SetFlashSaleFlag(bool flagValue){
            UnityEngine.Debug.Log ( "Set flash sale: "+ flagValue + ", hasFlash: " + _hasFlashSale );
            if(_initFlashSale ){
                _hasFlashSale = flagValue;
            }else{
                _hasFlashSale = false;
            }
        }

        public void SetCurrentBuyCount(int currentBuyCount){
            _currentBuyCount = currentBuyCount;
        }

        public void CountBuyEvent(){
            _currentBuyCount++;
        }

        /// <summary>
        /// FlashOfferDisplayed clears both flags, so the flash state can only be entered again
        /// after SetFlashSaleFlag turns the flash sale back on.
        /// </summary>
        public void PromoOfferCancelled(){
            if(_hasFlashSale){
                _inFlashState = true;
            }
        }

        public void FlashOfferDisplayed(){
            _hasFlashSale = false;
            _inFlashState = false;
        }
    }
}
