using System.Collections.Generic;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SimpleJSON
{
	/// <summary>
	/// Base of all nodes. Leaves (JSONData) keep their value as text and the As* properties convert
	/// it; reading a missing member gives a JSONLazyCreator, which equals null.
	/// </summary>
	public abstract class JSONNode
	{
		public virtual JSONNode this [string aKey] {
			get { return null; }
			set { }
		}
		
		public virtual JSONNode this [int aIndex] {
			get { return null; }
			set { }
		}
		
		public virtual string Value {
			get { return ""; }
			set { }
		}
		
		public virtual int Count {
			get { return 0; }
		}
		
		public virtual void Add (string aKey, JSONNode aItem)
		{
		}
		
		public virtual JSONNode Remove (string aKey)
		{
			return null;
		}
		
		public virtual JSONNode Remove (int aIndex)
		{
			return null;
		}
		
		public virtual JSONNode Remove (JSONNode aNode)
		{
			return aNode;
		}
		
		public virtual IEnumerable<JSONNode> Childs {
			get { yield break; }
		}
		
		public override string ToString ()
		{
			return "";
		}
		
		public virtual string ToString (string aPrefix)
		{
			return ToString ();
		}
		
		public virtual void Serialize (System.IO.BinaryWriter aWriter)
		{
		}
		
		/// <summary>
		/// Text that is not a whole number reads as 0.
		/// </summary>
		public int AsInt {
			get {
				int v;
				return int.TryParse (Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
			set { Value = value.ToString (CultureInfo.InvariantCulture); }
		}
		
		public float AsFloat {
			get {
				float v;
				return float.TryParse (Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
			set { Value = value.ToString (CultureInfo.InvariantCulture); }
		}
		
		public double AsDouble {
			get {
				double v;
				return double.TryParse (Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
			}
			set { Value = value.ToString (CultureInfo.InvariantCulture); }
		}
		
		public bool AsBool {
			get {
				bool v;
				return bool.TryParse (Value, out v) && v;
			}
			set { Value = value ? "true" : "false"; }
		}
		
		public JSONArray AsArray {
			get { return this as JSONArray; }
		}
		
		public JSONClass AsObject {
			get { return this as JSONClass; }
		}
		
		public static implicit operator JSONNode (string s)
		{
			return new JSONData (s);
		}
		
		public static implicit operator string (JSONNode d)
		{
			return (d == null) ? null : d.Value;
		}
		
		/// <summary>
		/// A missing node (JSONLazyCreator) equals null; a string compares with the node's Value;
		/// anything else compares by reference.
		/// </summary>
		public static bool operator == (JSONNode a, object b)
		{
			if (b is string)
				return !IsMissing (a) && a.Value == (string)b;
			return IsMissing (a) ? IsMissing (b) : ReferenceEquals (a, b);
		}
		
		public static bool operator != (JSONNode a, object b)
		{
			return !(a == b);
		}
		
		private static bool IsMissing (object aNode)
		{
			return aNode is null || aNode is JSONLazyCreator;
		}
		
		internal static string Escape (string aText)
		{
			return JsonEncodedText.Encode (aText ?? "", JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value;
		}
		
		/// <summary>
		/// Objects become JSONClass and arrays JSONArray; every other value becomes a JSONData
		/// holding the string, or the number/true/false/null as written. Bare words are read as
		/// text (OKPlugin writes {replyOn:login, success:false}). Invalid text throws.
		/// </summary>
		public static JSONNode Parse (string aJSON)
		{
			aJSON = Regex.Replace (aJSON, "\"(?:[^\"\\\\]|\\\\.)*\"|([^\\s{}\\[\\],:\"]+)", m => m.Groups [1].Success ? "\"" + m.Value + "\"" : m.Value);
			using (JsonDocument doc = JsonDocument.Parse (aJSON))
				return FromElement (doc.RootElement);
		}
		
		private static JSONNode FromElement (JsonElement aElement)
		{
			switch (aElement.ValueKind) {
			case JsonValueKind.Object:
				var obj = new JSONClass ();
				foreach (JsonProperty p in aElement.EnumerateObject ())
					obj.Add (p.Name, FromElement (p.Value));
				return obj;
			case JsonValueKind.Array:
				var arr = new JSONArray ();
				foreach (JsonElement item in aElement.EnumerateArray ())
					arr.Add (null, FromElement (item));
				return arr;
			case JsonValueKind.String:
				return new JSONData (aElement.GetString ());
			default:
				return new JSONData (aElement.GetRawText ());
			}
		}
	}
}
