/// <summary>
/// Pairs an id with an iconInCache flag that starts false.
/// </summary>
public class SlotIconsData {
	public int id;
	public bool iconInCache;
	
	
	public SlotIconsData (int id) {
		this.id = id;
		iconInCache = false;
	}
}
