using UnityEngine;

namespace ContainerUtils
{
    public class ScrollItemsContainerH : ScrollItemsContainer
    {
        //standart method
        public void SetMasksToScreen()
        {
            //minimask set to the left screen border
            var maskSize = transform.Find("MinMaskObject").GetComponent<tk2dUIMask>().size.x * 
                        0.4f;
            // Each mask is shifted outward from its screen edge by 40% of its width, and the
            // scroll borders are read from these masks.
            GOUtils.SetGlobalPosTo(transform.Find("MinMaskObject").gameObject, MainScript.WorldScreenRectangle.xMin - 
                                                                   maskSize, 0, 0, 
                                                                   ModifyConstants.X);
            
            maskSize = transform.Find("MaxMaskObject").GetComponent<tk2dUIMask>().size.x * 
                        0.4f;
            GOUtils.SetGlobalPosTo(transform.Find("MaxMaskObject").gameObject, MainScript.WorldScreenRectangle.xMax + 
                                                                       maskSize, 0, 0, 
                                                                    ModifyConstants.X);
        }
        
        /// get the minimum value depend on horisontal container implementation and required mask with given name
        protected override float GetMinValue()
        {
            var maskObj = transform.Find("MinMaskObject").gameObject.GetComponent<tk2dUIMask>();
            // The scroll area runs between the inner edges of the two masks.
            return maskObj.renderer.bounds.max.x;
        }

        /// get the maximum value depend on horisontal container implementation and required mask with given name
        protected override float GetMaxValue()
        {
            var maskObj = transform.Find("MaxMaskObject").gameObject.GetComponent<tk2dUIMask>();
            return maskObj.renderer.bounds.min.x;
        }

        /// get the global displaying depth for horisontal container implementation
        protected override float GetMaskedZValue()
        {
            var maskObj = transform.Find("MaxMaskObject").gameObject.GetComponent<tk2dUIMask>();
            // Rows are placed midway through the mask's depth.
            return maskObj.renderer.bounds.min.z + maskObj.renderer.bounds.size.z * 0.5f;
        }

        /// inits position multiplers values - depend on container implementtation
        protected override void InitPositionMultipliers()
        {
            yPosMultiplier = 0;
            xPosMultiplier = 1;
        }

        /// moving container depending on dragging - x delta only value
        protected override void ProcessInputDeltas(float dx, float dy, bool onMouseUp = false)
        {
            base.ProcessInputDeltas(dx, dy, onMouseUp);
            // Inertia starts only if the last frame moved more than 0.15 along x, and smaller
            // releases stop at once.
            onMouseUp = onMouseUp && Mathf.Abs(dx) > 0.15f;
            MoveItemsOn(dx, onMouseUp);
        }
    }
}
