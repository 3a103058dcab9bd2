/*
 * Node info extended with visibility flags for the UI panel and the back button.
 */
using System;
using UnityEngine;

public interface IUIInfo : INodeInfo
{
    Boolean IsUIPanelVisible { get; }
    Boolean IsBackButtonVisible { get; }
}
