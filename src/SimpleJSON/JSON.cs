/*
 * Provides the object node and the leaf node of a small JSON tree, plus a Parse entry that
 * delegates to JSONNode. JSONClass keeps named children in a dictionary and gives positional
 * access in that dictionary's enumeration order. It writes itself as text or as a tagged binary
 * stream. JSONData keeps one string and picks a compact binary tag for it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimpleJSON
{
	public class JSONClass : JSONNode, IEnumerable
	{
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
		
		public JSONClass()
		{
		}
		
		public override JSONNode this [string aKey] {
			get {
				// A missing key yields a new JSONLazyCreator tied to this node and key, never
				// null.
				if (m_Dict.ContainsKey (aKey))
					return m_Dict [aKey];
				else
					return new JSONLazyCreator (this, aKey);
			}
			set {
				if (m_Dict.ContainsKey (aKey))
					m_Dict [aKey] = value;
				else
					m_Dict.Add (aKey, value);
			}
		}
		
		public override JSONNode this [int aIndex] {
			get {
				// Out-of-range positions give null, unlike the string indexer. Positions follow
				// the dictionary's enumeration order.
				if (aIndex < 0 || aIndex >= m_Dict.Count)
					return null;
				return m_Dict.ElementAt (aIndex).Value;
			}
			set {
				if (aIndex < 0 || aIndex >= m_Dict.Count)
					return;
				string key = m_Dict.ElementAt (aIndex).Key;
				m_Dict [key] = value;
			}
		}
		
		public override int Count {
			get {
				return m_Dict.Count;
			}
		}
		
		public override void Add (string aKey, JSONNode aItem)
		{
			// A null or empty key stores the item under a new GUID string, so such items never
			// overwrite each other.
			if (!string.IsNullOrEmpty (aKey))
			{
				if (m_Dict.ContainsKey (aKey))
					m_Dict [aKey] = aItem;
				else
					m_Dict.Add (aKey, aItem);
			} else
				m_Dict.Add (System.Guid.NewGuid ().ToString(), aItem);
		}
		
		public override JSONNode Remove (string aKey)
		{
			if (!m_Dict.ContainsKey (aKey))
				return null;
			JSONNode tmp = m_Dict [aKey];
			m_Dict.Remove (aKey);
			return tmp;
		}
		
		public override JSONNode Remove (int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count)
				return null;
			var item = m_Dict.ElementAt (aIndex);
			m_Dict.Remove (item.Key);
			return item.Value;
		}
		
		public override JSONNode Remove (JSONNode aNode)
		{
			try {
				// Finds the first entry whose value is == to aNode. When none matches, First
				// throws and the catch turns that into null.
				var item = m_Dict.Where (k => k.Value == aNode).First ();
				m_Dict.Remove (item.Key);
				return aNode;
			} catch {
				return null;
			}
		}
		
		public override IEnumerable<JSONNode> Childs
		{
			get {
				foreach (KeyValuePair<string, JSONNode> N in m_Dict)
					yield return N.Value;
			}
		}
		
		public IEnumerator GetEnumerator ()
		{
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
				yield return N;
		}
		
		public override string ToString ()
		{
			string tmp = "{";
			foreach (KeyValuePair<string, JSONNode> N in m_Dict) {
				// Before the first entry tmp is just "{", so no separator is added. Once an entry
				// is in, the length exceeds 2 and later entries get ", ", giving {"a":"1",
				// "b":"2"}.
				if (tmp.Length > 2)
					tmp += ", ";
				tmp += "\"" + JSONNode.Escape (N.Key) + "\":" + N.Value.ToString ();
			}
			tmp += "}";
			return tmp;
		}
		
		public override string ToString (string aPrefix)
		{
			string tmp = "{ ";
			foreach (KeyValuePair<string, JSONNode> N in m_Dict) {
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix + "   ";
				tmp += "\"" + JSONNode.Escape (N.Key) + "\" : " + N.Value.ToString (aPrefix + "   ");
			}
			tmp += "\n" + aPrefix + "}";
			return tmp;
		}
		
		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			aWriter.Write ((byte)JSONBinaryTag.Class);
			// The layout is the Class tag, then the entry count, then each key followed by its
			// child's own serialized form.
			aWriter.Write ((int)m_Dict.Count);
			foreach (string K in m_Dict.Keys) {
				aWriter.Write (K);
				m_Dict [K].Serialize (aWriter);
			}
		}
	}
	// End of JSONClass
	
	public class JSONData : JSONNode
	{
		private string m_Data;
		
		public JSONData (string aData)
		{
			m_Data = aData;
		}
		
		public JSONData (float aData)
		{
			// The numeric and bool constructors go through the inherited As* setters rather than
			// setting m_Data directly.
			AsFloat = aData;
		}
		
		public JSONData (double aData)
		{
			AsDouble = aData;
		}
		
		public JSONData (bool aData)
		{
			AsBool = aData;
		}
		
		public JSONData (int aData)
		{
			AsInt = aData;
		}
		
		public override string Value {
			get { return m_Data; }
			set {
				m_Data = value;
			}

		}		
		
		public override string ToString ()
		{
			// Always quoted, so numbers and booleans print as JSON strings.
			return "\"" + JSONNode.Escape (m_Data) + "\"";
		}
		
		public override string ToString (string aPrefix)
		{
			return "\"" + JSONNode.Escape (m_Data) + "\"";
		}
		
		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			var tmp = new JSONData ("");
			
			// Each step writes the value through one As* setter into a fresh node and compares the
			// strings. The first typed form that reproduces m_Data exactly is written, trying int,
			// float, double and bool, then the raw string.
			tmp.AsInt = AsInt;
			if (tmp.m_Data == this.m_Data) {
				aWriter.Write ((byte)JSONBinaryTag.IntValue);
				aWriter.Write (AsInt);
				return;
			}
			tmp.AsFloat = AsFloat;
			if (tmp.m_Data == this.m_Data) {
				aWriter.Write ((byte)JSONBinaryTag.FloatValue);
				aWriter.Write (AsFloat);
				return;
			}
			tmp.AsDouble = AsDouble;
			if (tmp.m_Data == this.m_Data) {
				aWriter.Write ((byte)JSONBinaryTag.DoubleValue);
				aWriter.Write (AsDouble);
				return;
			}
			
			tmp.AsBool = AsBool;
			if (tmp.m_Data == this.m_Data) {
				aWriter.Write ((byte)JSONBinaryTag.BoolValue);
				aWriter.Write (AsBool);
				return;
			}
			aWriter.Write ((byte)JSONBinaryTag.Value);
			aWriter.Write (m_Data);
		}
		
	}
	// End of JSONData
	
	public static class JSON
	{
		public static JSONNode Parse (string aJSON)
		{
			return JSONNode.Parse (aJSON);
		}
	}
}
