using UnityEngine;

/// <summary>
/// Where the web view will transit in or out.
/// </summary>
public enum UniWebViewTransitionEdge
{
    /// <summary>
    /// No transition. The webview will show/hide immdiately.
    /// </summary>
	None,
    
    /// <summary>
    /// The top edge of the web view.
    /// </summary>
	Top,
    
    /// <summary>
    /// The left edge of the web view.
    /// </summary>
	Left,
    
    /// <summary>
    /// The bottom edge of the web view.
    /// </summary>
	Bottom,
    
    /// <summary>
    /// The right edge of the web view.
    /// </summary>
	Right
}
