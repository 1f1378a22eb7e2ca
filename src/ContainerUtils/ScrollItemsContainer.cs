using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace ContainerUtils
{
    /// <summary>
    /// The base scollable items container - can be used for vertical and horisontal scrolling or for grid scrolling in firute 
    /// </summary>
    public class ScrollItemsContainer : AdvancedMonoBehaviour
    {
        //example of scroll item
        private ScrollItem						_itemTemplate;
        //displaying scroll items list (displaying size is changed by mask in inspector)
        protected List<ScrollItem>				_scrollItems;
        //max allowed items for displaying in container (depending on container and item sizes)
        private int								_maxItemsAmount;
        //the last scroll item index
        private int 							_lastItemIndex;
        //one item size value (variations depend on implementations - vertical or horisontal as multiplers)
        protected float 							_itemSize;
        //max border value depend on container implementation
        private float							_maxBorderValue;
        //min border value depend on container implementation
        private float							_minBorderValue;

        //initial items list you need to scroll
        protected List<object>					_itemsData;
        //first displaying data index
        private int 							_firstDataIndex;
        //last displaying data index
        private int 							_lastDataIndex;

        //init place for speed applying during items moving
        private float							_currentMovingSpeed;
        //value - the scroll area size
        public float ScrollAreaSize { get { return _maxBorderValue - _minBorderValue; } }
        //the number of items in container original items list
        public int ItemsAmount { get { return _itemsData.Count; } }

        //position multiplers - depend with container implementation
        protected int xPosMultiplier;     //vertical container has xPosMultipler = 0, horisontal = 1
        /// <summary>
        /// Each row sits at template position + row index * _itemSize * multiplier, so only the
        /// axis whose multiplier is 1 gets spread out.
        /// </summary>
        protected int yPosMultiplier;     //vertical container hsa yPosMultipler = 1, horisontal = 0;

        /// get the min border value - depend with container implementation - checkes the container mask component
        protected virtual float GetMinValue() { return 0; }

        /// get the max border value - depend with container implementation - checkes the container mask component
        protected virtual float GetMaxValue() { return 3; }


        /// get the global displaying depth - depending on camera settings - depend on container implementation
        protected virtual float GetMaskedZValue() { return 0; }

        /// inits position multiplers values - depend on container implementtation
        protected virtual void InitPositionMultipliers()
        {
            // With both at zero, new rows stack on the template position until a subclass sets the
            // axis.
            xPosMultiplier = 0;
            yPosMultiplier = 0;
        }

        #region VIRTUAL

        /// set new items list to scrollable container
        public virtual void SetItemsData(List<object> itemsData)
        {
            //clear old data in any case, unless it is the list being applied
            if (_itemsData != null && _itemsData != itemsData)
                while (_itemsData.Count > 0)
                    RemoveItemData(_itemsData[0]);
            //applying new data
            _itemsData = itemsData;
            // _lastDataIndex is the largest start index that still fills every row, e.g. 10 items
            // and 4 rows give 6; with fewer items than rows it is 0.
            _firstDataIndex = 0;
            _lastDataIndex = Mathf.Max(0, _itemsData.Count - _maxItemsAmount);
			//update scroll items data
            int i = _firstDataIndex;
            // Rows are created only on demand and never beyond _maxItemsAmount, and existing rows
            // are reused for the new data.
            for(int j = 0; j < _itemsData.Count; j++)
            {
                if(j == _maxItemsAmount)
                    break;
                else
                {
                    if(_scrollItems.Count == j)
                        AddScrollItem();
                    _scrollItems[j].SetData(_itemsData[i++]);
                }
            }
            // Rows the shorter data no longer fills are removed.
            if(_scrollItems.Count > _itemsData.Count)
                RemoveScrollItemsFrom(_itemsData.Count);
            //after this check the "scroll is enabled" value
            UpdateScrollEnabledValue();
        }

        /// reapply items data depending on first / last indexes
        public virtual void ReapplyItemsData()
        {
            // The window starts at _firstDataIndex, and once the data runs out every remaining row
            // from there on is removed.
            int i = _firstDataIndex;
            for(int j = 0; j < _scrollItems.Count; j++)
            {
                if(i == _itemsData.Count)
                {
                    RemoveScrollItemsFrom(j);
                    break;
                }
                else
                {
                    _scrollItems[j].SetData(_itemsData[i]);
                    i++;
                }
            }
        }
		
		/// virtual part for AddItemData to be working with different data containers (like interlaced container which adds new items to first value)
		protected virtual void AddItemDataToPool(object itemData)
		{
			_itemsData.Add(itemData);
		}

        /// add item to container - container implementation below check "scroll enabled" flag specifically
        public virtual void AddItemData(object itemData)
        {            
			// The data goes in first so the count includes it, and a row is created only while the
			// data still fits the row budget.
			AddItemDataToPool(itemData);
           	if(_itemsData.Count <= _maxItemsAmount)
            {
              	AddScrollItem();
				_scrollItems[_scrollItems.Count - 1].SetData(itemData);	
            }
            _lastDataIndex = Mathf.Max(0, _itemsData.Count - _maxItemsAmount);   
			UpdateScrollEnabledValue();
        }

        /// checks "scroll enbled" flag - items total size is bigger than the scroll area
        private void UpdateScrollEnabledValue()
        {
            // With item size 1 and area 3, three items give 3 > 3, which is false, while four
            // items enable scrolling.
            _scrollEnabled = _itemSize * _itemsData.Count > _maxBorderValue - _minBorderValue;
        }

        /// remove item from all containers - to be overriden in different implementations
        public virtual void RemoveItemData(object itemData)  
        {
            // Both window indexes drop by one whenever positive, whatever position the removed
            // item held.
            _itemsData.Remove(itemData);
            if(_lastDataIndex > 0)  _lastDataIndex--;
            if(_firstDataIndex > 0) _firstDataIndex--;
        }

        /// scroll to the item instantly for drugging to scrollItems
        public virtual void ScrollToItem(object itemData) 
        {
            // A target before the last possible start becomes the first shown item, otherwise the
            // window jumps to the last start.
            var dataIndex = _itemsData.IndexOf(itemData);
            if(dataIndex < _lastDataIndex)
                _firstDataIndex = dataIndex;
            else
                if(dataIndex > _firstDataIndex)
                    _firstDataIndex = _lastDataIndex;
            Debug.Log("Updated: " + _firstDataIndex + "/" + _lastDataIndex);
            ReapplyItemsData();
            if(_scrollEnabled)
            {
                // Once the data is reapplied, the rows are shifted so the target's row lies inside
                // the borders.
                if(dataIndex == _firstDataIndex)
                {
                    var item = GetMinItem();
                    if(item.GetCurrentValue() < _minBorderValue)
                        MoveItemsOn(_minBorderValue - item.GetCurrentValue(), false);
                }
                else
                {
                    if(dataIndex == _firstDataIndex + _scrollItems.Count - 1)
                    {
                        var item = GetMaxItem();
                        while(item.GetCurrentValue() + _itemSize > _maxBorderValue)
                            MoveItemsOn(-_itemSize * (_scrollItems.Count), false);
                    }
                }
            }
        }

        /// gets the scroll item with the minimal current value
        private ScrollItem GetMinItem()
        {
            // Requires at least one row, because indexing an empty list throws.
            ScrollItem scRes = _scrollItems[0];
            foreach(var scItem in _scrollItems)
                if(scItem.GetCurrentValue() < scRes.GetCurrentValue())
                    scRes = scItem;
            return scRes;
        }

        /// gets the scroll item with the maximal current value
        private ScrollItem GetMaxItem()
        {
            ScrollItem scRes = _scrollItems[0];
            foreach(var scItem in _scrollItems)
                if(scItem.GetCurrentValue() > scRes.GetCurrentValue())
                    scRes = scItem;
            return scRes;
        }

        /// processing item on container creation - add events etc
        protected virtual void ProcessNewItem(ScrollItem newItem)
        {
            //to be overriden in children implementations
        }

        #endregion

        /// remove items from container on data removing if needed
        private void RemoveScrollItemsFrom(int scrollItemIndex)
        {
            // The last remaining row is never destroyed; it is hidden and kept as the template so
            // AddScrollItem can reuse it.
            while(_scrollItems.Count > scrollItemIndex)
            {
                if(_scrollItems.Count > 1)
                    Destroy(_scrollItems[scrollItemIndex].gameObject);
                else
                {
                    _scrollItems[scrollItemIndex].gameObject.SetActive(false);
                    _itemTemplate = _scrollItems[scrollItemIndex];
                }
                _scrollItems.RemoveAt(scrollItemIndex);
            }
            if(_scrollItems.Count > 0)
			{
            	_lastItemIndex = _scrollItems.Count - 1;
				// The first remaining row becomes the template, since the old one may have been
				// destroyed above.
				_itemTemplate = _scrollItems[0];
				// A zero delta takes MoveOn's non-positive branch, which pulls the last row back
				// against the max border.
				MoveOn(0);
			}
            else
                _lastItemIndex = 0;
			UpdateScrollEnabledValue();
        }

        /// add new item when it's needed - container deps
        private void AddScrollItem()
        {
            ScrollItem scNewItem = null;
            int count = _scrollItems.Count;
            // The first row is the template itself, and later rows are clones placed count *
            // _itemSize along the active axis.
            if(count == 0)
            {
                _itemTemplate.gameObject.SetActive(true);
                scNewItem = _itemTemplate;
            }
            else
            {
                scNewItem = GOUtils.CloneGameObject(_itemTemplate.gameObject).GetComponent<ScrollItem>();
                scNewItem.transform.parent = _itemTemplate.transform.parent;
            }
            scNewItem.name = "scrollItem_" + count;
            GOUtils.SetGlobalPosTo(scNewItem.gameObject, _itemTemplate.transform.position.x + count * _itemSize * xPosMultiplier, 
                                      _itemTemplate.transform.position.y + count * _itemSize * yPosMultiplier, 
                                      GetMaskedZValue());
            _scrollItems.Add(scNewItem);
            _lastItemIndex = _scrollItems.Count - 1;
            //setting data if it's the first generated item
            ProcessNewItem(scNewItem);
            if(count == 0)
            {
                // Aligns the first row with the min border.
                float delta = _itemTemplate.GetCurrentValue() - _minBorderValue;
                SimpleMoveOn(-delta);
            }
        }

        #region SCROLL STUFF
        //general initiating methods
        public void InitiateContainer(bool initiatedEmptyData = false)
        {
            // The collider must be on for the OnMouseDown, OnMouseDrag and OnMouseUp events to
            // arrive.
            collider.enabled = true;
            _savedMousePosition = new Vector2();
            _downMousePosition = new Vector2();
            _movedMouseValues = new Vector2();
            _maxBorderValue = GetMaxValue();
            _minBorderValue = GetMinValue();
            // Expects a child named "ItemsContainer" holding a ScrollItem, otherwise this throws a
            // NullReferenceException.
            _itemTemplate = transform.Find("ItemsContainer").gameObject.GetComponentInChildren<ScrollItem>();
            _itemTemplate.name = "scrollItem_0";
            _itemSize = _itemTemplate.GetItemSize();
            // Area 3 and item size 0.8 give ceil(3.75) + 1 = 5 rows, so partly visible rows at
            // both ends stay covered while scrolling.
            _maxItemsAmount = Mathf.CeilToInt((_maxBorderValue - _minBorderValue) / _itemSize) + 1;
            _itemTemplate.gameObject.SetActive(false);
            _scrollItems = new List<ScrollItem>();
            InitPositionMultipliers();
            // Without this, _itemsData stays null until SetItemsData runs.
            if(initiatedEmptyData)
                _itemsData = new List<object>();
        }

        /// move items with fixed delta
        private void SimpleMoveOn(float deltaValue)
        {
            for(int i = 0; i < _scrollItems.Count; i++)
                    _scrollItems[i].AddToCurrentValue(deltaValue);
        }

        /// move items with slowing down if "stopping processing flag" is true
        private IEnumerator SlowDownMoveOn(float initDelta)
        {
            // Each frame moves by the remaining delta less 0.01 and stops once the sign flips, so
            // 0.3 coasts for about 30 frames.
            while(initDelta != 0)
            {
                //decrease the delta value
                if(initDelta > 0)
                {
                    initDelta -= 0.01f;
                    if(initDelta < 0)
                        yield break;
                }
                else
                {
                    if(initDelta < 0)
                    {
                        initDelta += 0.01f;
                        if(initDelta > 0)
                            yield break;
                    }
                }
                        
                MoveOn(initDelta);
                yield return null;            
            }
        }

        /// move with items repositioning if needed
        public void MoveItemsOn(float delta, bool enableStopping = false)
        {
            // Stopping by name works only because the coroutine is started by name, and any
            // running inertia is cancelled before the new move.
            StopCoroutine("SlowDownMoveOn");
            if(enableStopping)
                StartCoroutine("SlowDownMoveOn", delta);
            else
                MoveOn(delta);
        }

        /// main moving function - support data and repositioning for looping moving
        private void MoveOn(float delta)
        {
            // A positive delta is clamped so the first row never moves past the min border while
            // item 0 is shown.
            if(delta > 0)
            {
                //checking first value - for slow scrolling
                if(_firstDataIndex == 0 && _scrollItems[0].GetCurrentValue() + delta >= _minBorderValue)
                {
                    delta = _minBorderValue - _scrollItems[0].GetCurrentValue();
                    SimpleMoveOn(delta);
                }
                else
                {
                    SimpleMoveOn(delta);
                    if(_scrollItems[_lastItemIndex].GetCurrentValue() > _maxBorderValue)
                    {
                        if(_firstDataIndex > 0)
                        {
                            _firstDataIndex--;
                            // The row pushed past the max border jumps back one full ring
                            // (_itemSize * _maxItemsAmount), is rotated to index 0 and takes the
                            // previous item.
                            _scrollItems[_lastItemIndex].AddToCurrentValue(-_itemSize * _maxItemsAmount);                         
                            //shift list up
                            var scItem = _scrollItems[_lastItemIndex];
                            for(int i = _lastItemIndex; i > 0; i--)
                                _scrollItems[i] = _scrollItems[i - 1];
                            _scrollItems[0] = scItem;
                            scItem.SetData(_itemsData[_firstDataIndex]);
                        }
                    }
                }
            }
            else
            {
                //checking last value - for slow scrolling
                if(_firstDataIndex == _lastDataIndex && _scrollItems[_lastItemIndex].GetCurrentValue() + _itemSize + delta < _maxBorderValue)
                {
                    delta = _maxBorderValue - _scrollItems[_lastItemIndex].GetCurrentValue() - _itemSize;
                    SimpleMoveOn(delta);
                }
                else
                {
                    SimpleMoveOn(delta);
                    if(_scrollItems[0].GetCurrentValue() + _itemSize < _minBorderValue)
                    {
                        if(_firstDataIndex < _lastDataIndex)
                        {
                            // The row that left past the min border jumps forward one ring and,
                            // once rotated last, shows item _firstDataIndex + _lastItemIndex.
                            _scrollItems[0].AddToCurrentValue(_itemSize * _maxItemsAmount);
                            _firstDataIndex++;
                            //shift list down
                            var scItem = _scrollItems[0];
                            for(int i = 0; i < _lastItemIndex; i++)
                                _scrollItems[i] = _scrollItems[i + 1];
                            _scrollItems[_lastItemIndex] = scItem;
                            scItem.SetData(_itemsData[_firstDataIndex + _lastItemIndex]);
                        }
                    }
                }
            }
        }

        /// items movements with instant speed
        void Update()
        {
            if(_currentMovingSpeed != 0)
                MoveOn(_currentMovingSpeed);
        }

        //storage values for repositioning layout objects inside container
        private Vector2 _savedMousePosition;
        private Vector2 _downMousePosition;
        private Vector2 _movedMouseValues;
        //"scroll enabled" flag - items total size is bigger than the scroll area
        private bool _scrollEnabled;

        /// saving mouse position for container scrolling
        void OnMouseDown()
        {
            // Positions are in world units, so the 0.05, 0.15 and 0.25 thresholds are world units
            // too.
            var coords = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            _savedMousePosition.x = coords.x;
            _savedMousePosition.y = coords.y;
            _downMousePosition.x = coords.x;
            _downMousePosition.y = coords.y;
            _movedMouseValues.x = 0;
            _movedMouseValues.y = 0;
        }

        /// moving container depending on dragging
        void OnMouseDrag()
        {
            var coords = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float delta_x = coords.x - _savedMousePosition.x;
            float delta_y = coords.y  -_savedMousePosition.y;
            // Movement is tracked even when scrolling is off so that tap detection still works.
            if(_scrollEnabled)
            {
                ProcessInputDeltas(delta_x, delta_y);
            }
            _savedMousePosition.x = coords.x;
            _savedMousePosition.y = coords.y;
            // Absolute path length accumulates, so a drag that returns to its start is still not a
            // tap.
            _movedMouseValues.x += Mathf.Abs(delta_x);
            _movedMouseValues.y += Mathf.Abs(delta_y);
        }

        /// dragging is finished - need to process speed
        void OnMouseUp()
        {
            var coords = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if(_scrollEnabled)
                ProcessInputDeltas(coords.x - _savedMousePosition.x, coords.y - _savedMousePosition.y, true);
            _savedMousePosition.x = coords.x;
            _savedMousePosition.y = coords.y;
            // Reused here as the net press-to-release displacement along the active axis, which is
            // only logged.
            _downMousePosition.x = (coords.x - _downMousePosition.x) * xPosMultiplier;
            _downMousePosition.y = (coords.y - _downMousePosition.y) * yPosMultiplier;
            Debug.Log("Container click: " + _downMousePosition.x + "; " + _downMousePosition.y + "; first / last: " + _firstDataIndex + " / " + _lastDataIndex);
            //checking mouse down values to be < mouse up value
            if(_movedMouseValues.x < 0.05f && _movedMouseValues.y < 0.05f)
                ProcessContainerClick(coords);
        }

        /// moving container depending on dragging - inside - to be overriden in implementations
        protected virtual void ProcessInputDeltas(float dx, float dy, bool onMouseUp = false)
        {
        }

        /// procesisng container clickInside - to be overriden in implementations
        protected virtual void ProcessContainerClick(Vector3 glocalClickPosition) {}
        #endregion

        protected override void OnDestroy()
        {
            StopCoroutine("SlowDownMoveOn");
            base.OnDestroy();
        }
    }
}
