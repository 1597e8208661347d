// Stand-in for Crosstales Bad Word Filter (Crosstales.BWF.Manager.BadWordManager): finds the words of the list Resources/BadWords.txt (one a line) as whole words, in any case.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Crosstales.BWF.Manager
{
	/// <summary>There is one source here, the list, so sourceNames select nothing narrower.</summary>
	public static class BadWordManager
	{
		const string SourcePath = "BadWords";
		const char ReplaceCharacter = '*';

		static Regex _badWords;

		static Regex BadWords
		{
			get
			{
				if (_badWords == null)
				{
					TextAsset source = Resources.Load<TextAsset>(SourcePath);
					string[] words = (source == null ? "" : source.text).Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
					if (source == null)
					{
						Debug.LogError("Bad Word Filter: no Resources/" + SourcePath + ".txt");
					}
					_badWords = words.Length == 0
						? new Regex("(?!)")
						: new Regex(@"(?<!\w)(" + string.Join("|", words.Select(Regex.Escape)) + @")(?!\w)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
				}
				return _badWords;
			}
		}

		public static bool Contains(string text, params string[] sourceNames)
		{
			return !string.IsNullOrEmpty(text) && BadWords.IsMatch(text);
		}

		/// <summary>The bad words in the text, as they are written there, each once.</summary>
		public static List<string> GetAll(string text, params string[] sourceNames)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new List<string>();
			}
			return BadWords.Matches(text).Cast<Match>().Select(match => match.Value).Distinct().ToList();
		}

		/// <summary>Each bad word becomes prefix + (markOnly ? the word : one '*' a letter) + postfix.</summary>
		public static string ReplaceAll(string text, bool markOnly, string prefix, string postfix, params string[] sourceNames)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return BadWords.Replace(text, match => prefix + (markOnly ? match.Value : new string(ReplaceCharacter, match.Value.Length)) + postfix);
		}
	}
}
