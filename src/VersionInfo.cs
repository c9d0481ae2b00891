/*
 * Keeps the bundle version and build date in a ScriptableObject asset, loaded from Resources on
 * first access and then cached. The static BuildDate and BundleVersion return an empty string when
 * no asset loads, and the obsolete methods forward to them.
 */
using UnityEngine;

public class VersionInfo : ScriptableObject
{		
	/// <summary>
	/// Asset location inside Resources, matching the name versionInfo that Instance loads.
	/// </summary>
	public const string assetPath = "Assets/Resources/versionInfo.asset";
	
	//Inspector values
	public string bundleVersion = "0.0.0";
	public string buildDate = string.Empty;
	
	static VersionInfo _instance;
	public static VersionInfo Instance
	{
		get
		{
			if( _instance == null ){
				_instance = (VersionInfo)Resources.Load( "versionInfo" );
			}
			
			return _instance;
		}
	}
	
	public static string BuildDate
	{
		get
		{
			if( Instance == null )
				return string.Empty;
			
			return _instance.buildDate;
		}
	}
	
	public static string BundleVersion
	{
		get
		{
			if( Instance == null )
				return string.Empty;
			
			return _instance.bundleVersion;
		}
	}

	[System.Obsolete("Depricated, use VersionInfo.BuildDate instead")]
	public static string GetRevisionNumber() 	{ return BuildDate; }
	
	[System.Obsolete("Depricated, use VersionInfo.BundleVersion instead")]
	public static string GetVersionNumber() 	{ return BundleVersion; }
	
	[System.Obsolete("Depricated, use VersionInfo.BundleVersion instead")]
	public static string GetVersionFull()		{ return BundleVersion; }
}
