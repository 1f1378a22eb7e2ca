namespace SimpleJSON
{
	/// <summary>
	/// Stands for a member or element that is not there. It compares equal to null, reads as empty
	/// (Value "", AsInt 0, AsArray null) and its own members are missing too. The parent is not
	/// kept, since nothing writes through a missing node.
	/// </summary>
	public class JSONLazyCreator : JSONNode
	{
		public JSONLazyCreator (JSONArray aArray)
		{
		}
		
		public JSONLazyCreator (JSONClass aObject, string aKey)
		{
		}
		
		public override JSONNode this [string aKey] {
			get { return this; }
		}
		
		public override JSONNode this [int aIndex] {
			get { return this; }
		}
	}
}
