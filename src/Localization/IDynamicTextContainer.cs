/*
 * Defines a contract for objects that expose a named dictionary of text entries keyed by string.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Localization
{
	public interface IDynamicTextContainer
	{

		Dictionary<string, string> GetDynamicTextsDictionary();
		string GetDictionaryName();
	}
}
