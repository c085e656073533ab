// The Unity host's part: builds the scene that the game's scene would hold, runs its frames, and reads
// typed commands, one a line: "Component.Member [arguments]" calls that public method, or sets that
// property, as a UI button or the game would.
// Arguments: [--sheet BASE_URL] [installed.package ...]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	static readonly List<Component> scene = new List<Component>();
	static GameObject spiltPromoDialog, fullPromoDialog;

	public static void Main(string[] args)
	{
		List<string> installed = args.ToList();
		int sheet = installed.IndexOf("--sheet");
		if (sheet >= 0)
			installed.RemoveRange(sheet, 2);
		Engine.installedPackages.UnionWith(installed);

		Add<PlayerPrefManager>();
		Add<GameManager>();
		Add<AppInfo>().BUNDLE_ID = "com.samplestudio.runner";
		Add<AdManager>();
		Add<FBWrapper>();
		Add<GoogleMobileAdsWrapper>();
		GamePromoUI promoUI = Add<GamePromoUI>();
		promoUI.spiltPromoDialog = spiltPromoDialog = Dialog("spiltPromoDialog", "PromoImage_1", "PromoImage_2", "AppIcon_1", "AppIcon_2", "Title_1", "Title_2", "Desc_1", "Desc_2");
		promoUI.fullPromoDialog = fullPromoDialog = Dialog("fullPromoDialog", "PromoImage_full", "AppIcon_full", "Title_full", "Desc_full");
		GamePromotion promotion = Add<GamePromotion>();
		if (sheet >= 0)
			promotion.GSHEET_BASE_URL = args[sheet + 1];

		RunFrames();
		string line;
		while ((line = Console.ReadLine()) != null) {
			try {
				Command(line.Trim().Split(' '));
			} catch (Exception e) {
				Console.WriteLine("Can't run \"" + line + "\": " + (e.InnerException ?? e).Message);
			}
			RunFrames();
		}
		// As Unity does on quit.
		PlayerPrefs.Save();
	}

	static T Add<T>() where T : MonoBehaviour, new()
	{
		T component = new GameObject(typeof(T).Name).AddComponent<T>();
		scene.Add(component);
		return component;
	}

	// A hidden dialog whose children hold a Text (titles, descriptions) or a RawImage; icons are hidden.
	static GameObject Dialog(string name, params string[] parts)
	{
		GameObject dialog = new GameObject(name);
		foreach (string part in parts) {
			GameObject child = new GameObject(part);
			child.transform.SetParent(dialog.transform);
			if (part.StartsWith("Title") || part.StartsWith("Desc"))
				child.AddComponent<Text>();
			else
				child.AddComponent<RawImage>();
			child.SetActive(!part.StartsWith("AppIcon"));
		}
		dialog.SetActive(false);
		return dialog;
	}

	static void Command(string[] words)
	{
		string[] name = words[0].Split('.');
		Type type = name.Length == 2 ? typeof(GamePromoUI).Assembly.GetType(name[0]) : null;
		if (type == null)
			throw new ArgumentException("type Component.Member [arguments]");
		object target = scene.FirstOrDefault(c => c.GetType() == type);
		PropertyInfo property = type.GetProperty(name[1]);
		if (property != null) {
			property.SetValue(target, Value(words[1], property.PropertyType));
			return;
		}
		MethodInfo method = type.GetMethod(name[1]);
		if (method == null)
			throw new ArgumentException("no public member " + words[0]);
		object[] values = method.GetParameters().Select((p, i) => i + 1 < words.Length ? Value(words[i + 1], p.ParameterType) : null).ToArray();
		object result = method.Invoke(target, values);
		if (method.ReturnType != typeof(void))
			Console.WriteLine(words[0] + " -> " + result);
	}

	static object Value(string word, Type type)
	{
		return type.IsEnum ? Enum.Parse(type, word) : Convert.ChangeType(word, type);
	}

	// Runs frames until no coroutine is left, then prints what a player would see.
	static void RunFrames()
	{
		do
			Engine.Frame();
		while (Engine.Busy);
		GameObject open = fullPromoDialog.activeSelf ? fullPromoDialog : spiltPromoDialog.activeSelf ? spiltPromoDialog : null;
		if (open == null) {
			Console.WriteLine("[no promo dialog open]");
			return;
		}
		IEnumerable<string> parts = open.transform.GetComponentsInChildren<Component>(true).Select(c =>
			c is Text ? c.name + ": " + ((Text)c).text
			: c is RawImage ? c.name + ": " + (c.gameObject.activeSelf && ((RawImage)c).texture != null ? ((RawImage)c).texture.name : "-")
			: null);
		Console.WriteLine("[" + open.name + " open] " + string.Join(" | ", parts.Where(p => p != null)));
	}
}
