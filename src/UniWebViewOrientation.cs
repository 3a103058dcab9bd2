using UnityEngine;

/// <summary>
/// The orientation for webview. 
/// </summary>
public enum UniWebViewOrientation
{
    /// <summary>
	/// Protrait orientation. Web page will be set to Protrait.
	/// </summary>
    Portrait,

    /// <summary>
    /// One of the landscape orientation. Web page will be set to Landscape.
    /// </summary>
    LandScape
}
