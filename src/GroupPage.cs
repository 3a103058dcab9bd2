using Silphid.Showzup;
using UnityEngine;

/// <summary>
/// Page of a city or genre: the camera frames the group's node at the distance and radius the node
/// system gave it.
/// </summary>
public abstract class GroupPage<T> : View<T>, IGroupPage where T : Group {
	public Group Group => ViewModel;

	public Vector3 CameraTarget => Group.GroupNode.transform.position;
	public float CameraDistance => Group.GroupNode.CameraDistance;
	public float Radius => Group.GroupNode.Radius;
	public bool CanTarget => true;

	public override string ToString() {
		return ViewModel.Name;
	}
}
