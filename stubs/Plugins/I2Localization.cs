// Stand-in for I2 Localization (I2.Loc): languages and terms from the one data file Resources/I2Languages.txt, and the Localize component.
// The file: {"languages": [["English", "en"], ...], "terms": {"InGame/YES": {"en": "Yes", "de": "Ja"}, ...}}.
// A term with no text in the current language gives its key. There is no outside translator: GoogleTranslation answers the text unchanged.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		const string SourcePath = "I2Languages";

		static List<string[]> _languages;
		static Dictionary<string, Dictionary<string, string>> _terms;
		static int _current;

		/// <summary>Reads the languages (name, code) and the terms on first use; the first language is the current one.</summary>
		static void Load()
		{
			if (_languages != null)
			{
				return;
			}
			TextAsset source = Resources.Load<TextAsset>(SourcePath);
			if (source == null)
			{
				throw new InvalidOperationException("I2 Localization: no Resources/" + SourcePath + ".txt");
			}
			JObject data = JObject.Parse(source.text);
			_languages = data["languages"].Select(language => new[] { (string)language[0], (string)language[1] }).ToList();
			_terms = ((JObject)data["terms"]).Properties().ToDictionary(
				term => term.Name,
				term => ((JObject)term.Value).Properties().ToDictionary(text => text.Name, text => (string)text.Value));
			_current = 0;
		}

		public static string CurrentLanguage
		{
			get
			{
				Load();
				return _languages[_current][0];
			}
			set
			{
				Load();
				int index = _languages.FindIndex(language => language[0] == value);
				if (index < 0 || index == _current)
				{
					return;
				}
				_current = index;
				foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>())
				{
					if (localize.isActiveAndEnabled)
					{
						localize.OnLocalize();
					}
				}
			}
		}

		public static string CurrentLanguageCode
		{
			get
			{
				Load();
				return _languages[_current][1];
			}
		}

		/// <summary>The language names in the file's order; all of them are enabled, so SkipDisabled changes nothing.</summary>
		public static List<string> GetAllLanguages(bool SkipDisabled = true)
		{
			Load();
			return _languages.Select(language => language[0]).ToList();
		}

		public static string GetTranslation(string Term)
		{
			Load();
			Dictionary<string, string> texts;
			string text;
			if (Term != null && _terms.TryGetValue(Term, out texts) && texts.TryGetValue(CurrentLanguageCode, out text) && !string.IsNullOrEmpty(text))
			{
				return text;
			}
			return Term;
		}

		public static string GetTermTranslation(string Term)
		{
			return GetTranslation(Term);
		}
	}

	/// <summary>Sets the text of the TMP_Text or UI.Text on its GameObject to its term's translation: when the term is set,
	/// when enabled, and when the current language changes. An empty term leaves the text as it is.</summary>
	public class Localize : MonoBehaviour
	{
		public string mTerm = string.Empty;

		public string Term
		{
			get { return mTerm; }
			set
			{
				mTerm = value;
				OnLocalize();
			}
		}

		void OnEnable()
		{
			OnLocalize();
		}

		internal void OnLocalize()
		{
			if (string.IsNullOrEmpty(mTerm))
			{
				return;
			}
			string translation = LocalizationManager.GetTranslation(mTerm);
			TMP_Text tmpText = GetComponent<TMP_Text>();
			if (tmpText != null)
			{
				tmpText.text = translation;
				return;
			}
			Text text = GetComponent<Text>();
			if (text != null)
			{
				text.text = translation;
			}
		}
	}

	[Serializable]
	public struct LocalizedString
	{
		public string mTerm;

		public static implicit operator LocalizedString(string term)
		{
			return new LocalizedString { mTerm = term };
		}
	}

	public static class GoogleTranslation
	{
		/// <summary>No translator is reachable here: the callback gets the text unchanged and no error.</summary>
		public static void Translate(string text, string LanguageCodeFrom, string LanguageCodeTo, Action<string, string> OnTranslationReady)
		{
			// The callback runs before Translate returns, unlike I2 Localization, which calls it
			// once the web reply arrives.
			OnTranslationReady(text, null);
		}
	}
}
