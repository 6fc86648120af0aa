using System;
using UnityEngine;

// Used to make a Readme file (see ReadmeEditor.cs) display a custom inspector
//
// Demonstrates how to use asset icon, section headings, text, links, and custom layout.

public class Readme : ScriptableObject
{
	/// <summary>
	/// Data for a custom inspector; every field is serialized.
	/// </summary>
	public Texture2D icon;
	public string title;
	public Section[] sections;
	public bool loadedLayout;

	[Serializable]
	public class Section
	{
		public string heading, text, linkText, url;
	}
}
