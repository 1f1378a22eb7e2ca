/// <summary>
/// Per-slot record holding an id plus inQuery and isDone flags, which start false.
/// </summary>
public class LoadProgressData {
	public int		slotId;
	public bool		inQuery;
	public bool		isDone;
	
	public LoadProgressData (int slotId) {
		this.slotId	= slotId;
		inQuery		= false;
		isDone		= false;
	}
}
