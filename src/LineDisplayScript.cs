/*
 * Draws a payline as a chain of pooled sliced-sprite segments over a grid whose origin and cell
 * size come from Init. ShowSingleLine walks the line's row index per reel. Each change of row
 * draws one slanted segment starting at the previous column, and runs of equal rows are drawn as
 * flat one-step segments, emitted when the row changes or the line ends. HideAllLines returns
 * every segment to the pool.
 */
using UnityEngine;

public class LineDisplayScript : BaseLineDisplay {
	
	private GameObjectPool _lineSamplesPool;
	
	private Vector2 _bottomLeftPoint;
	private Vector2 _stepSize;
	
	public override void Init(Vector2 bottomLeftPoint, Vector2 stepSize) {
		_bottomLeftPoint = bottomLeftPoint;
		_stepSize = stepSize;
		
		GameObject lineSamplePrefab = transform.Find("LineSample").gameObject;
		lineSamplePrefab.renderer.sortingLayerName = "SlotLines";
		
		_lineSamplesPool = new GameObjectPool(lineSamplePrefab, true);
	}
	
	public override void ShowSingleLine(PayLine line) {
		int prevIndex = line.iconIndexes[0];
		int samples = 0;
		Vector2 dimensions = new Vector2(GlobalResScript.instance.IconSize.x, GlobalResScript.instance.IconSize.y);
		tk2dSlicedSprite lineSample;
		for(int i = 1; i < line.iconIndexes.Length; i++) {
			if(line.iconIndexes[i] != prevIndex) {
				// Width stays one icon width while height becomes the row difference times icon
				// height, so going from row 0 to row 2 gives a height of -2 icons: the vector
				// length sets the segment length and Atan2 gives its angle.
				dimensions.y = (prevIndex - line.iconIndexes[i]) * GlobalResScript.instance.IconSize.y;
				lineSample = GetLineSample(dimensions.magnitude, LineGlobalConstants.GetColorById(line.id));
				GOUtils.SetRotation(lineSample.transform, 0, 0, Mathf.Atan2(dimensions.y, dimensions.x) * Mathf.Rad2Deg, ModifyConstants.Z);
				// The row term is 2 minus the index, so index 0 is drawn highest and index 2 lies
				// on the bottom-left baseline.
				GOUtils.SetLocalPosTo(lineSample.gameObject, _bottomLeftPoint.x + (i - 1) * _stepSize.x, _bottomLeftPoint.y + (2 - line.iconIndexes[i - 1]) * _stepSize.y, -1f, ModifyConstants.ALL);
			} else {
				samples++;
			}
			
			if((line.iconIndexes[i] != prevIndex || i == line.iconIndexes.Length - 1)) {
				// When the row just changed, offset -1 ends the flat run at the previous column;
				// at the last reel with no change it ends at column i. For rows 1,1,1: at i=2
				// samples is 2, so segments land at columns 0 and 1.
				int offset = 0;
				if(line.iconIndexes[i] != prevIndex) {
					prevIndex = line.iconIndexes[i];
					offset = -1;
				}
				
				if(samples > 0) {
					for(; samples > 0; samples--) {
						lineSample = GetLineSample(GlobalResScript.instance.IconSize.x, LineGlobalConstants.GetColorById(line.id));
						GOUtils.SetRotation(lineSample.transform, 0, 0, 0, ModifyConstants.Z);
						GOUtils.SetLocalPosTo(lineSample.gameObject, _bottomLeftPoint.x + (i + offset) * _stepSize.x - samples * _stepSize.x, _bottomLeftPoint.y + (2 - line.iconIndexes[i + offset]) * _stepSize.y, -1f, ModifyConstants.ALL);
					}
				}
			}
		}
	}
	
	private tk2dSlicedSprite GetLineSample(float dimensionsXValue, Color lineColor) {
		tk2dSlicedSprite lineSample = _lineSamplesPool.GetInstance().GetComponent<tk2dSlicedSprite>();
		
		lineSample.transform.parent = transform;
		
		Vector2 dimensions = lineSample.dimensions;
		// The requested length is divided by the sprite's texel width to get sliced-sprite units,
		// then two right-border widths are added.
		dimensions.x = dimensionsXValue / lineSample.CurrentSprite.texelSize.x + 2 * lineSample.borderRight;
		lineSample.dimensions = dimensions;
		lineSample.color = lineColor;
		
		return lineSample;
	}
	
	public override void HideAllLines() {
		_lineSamplesPool.ReleaseAll();
	}
}
