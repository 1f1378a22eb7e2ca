/*
 * Describes a promotion read from a Hashtable: its id, its name, the price list it applies to, and
 * start and end times in seconds. Activity and remaining time compare the end time with
 * MainScript.GetCurrentSeconds. Subclasses may override the reading and the activity check.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;
using Payments;


namespace Payments
{
    public class PaymentPromo 
    {
        protected int _id;
        protected int _startTime;
        protected int _endTime;
        string _name;
        string _menuName;
        bool _timedPromo;
        const string DEFAULT_TIME_SEPARATOR = ":";
        static StringBuilder stringBuilder = new StringBuilder();

        public PaymentPromo()
            :base()
        {
            _timedPromo = true;
        }

        public bool timed { get { return _timedPromo; } }

        public string menuName { get { return _menuName; } }

        public string name { get { return _name; } }
        
        public int id { get {return _id;} }

        public virtual void ReadFromHash(Hashtable data)
        {
            _id = Convert.ToInt32( data["id"] );
            _name = Convert.ToString( data["name"] );
            _menuName = Convert.ToString( data["price_list"] );
            _startTime = Convert.ToInt32( data["date_from"] );
            _endTime = Convert.ToInt32( data["date_to"] );
        }

        /// <summary>
        /// Only the end time is compared; the start time is not, so a promo whose date_from lies
        /// ahead still counts as active.
        /// </summary>
        public virtual bool IsActive()
        {
            int currentSeconds = MainScript.GetCurrentSeconds();
            return (currentSeconds < _endTime );
        }
        
        public virtual string GetTimeLeftString()
        {
        	return StringUtils.GetStandardTimerValue( _endTime - MainScript.GetCurrentSeconds()  );
        }
        
        /// <summary>
        /// The result goes negative once the end time has passed.
        /// </summary>
        public int GetLeftSeconds(){
        	return _endTime - MainScript.GetCurrentSeconds();
        }
    }
}
