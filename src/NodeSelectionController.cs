/*
 * Turns short, nearly still clicks or taps on the input area into node selections published
 * through SelectedNode. The current page picks the raycast layer: galaxy pages target groups,
 * group pages target artists. The page also decides whether selection is culled by depth. A press
 * records the position and time; a release counts as a click only when no navigation is running,
 * within ClickTimeout seconds, moved less than ClickTolerance in screen pixels divided by DPI, and
 * with fewer than two touches.
 */
using System;
using JetBrains.Annotations;
using UniRx;
using Silphid.Extensions;
using Silphid.Showzup;
using UnityEngine;
using Zenject;

public class NodeSelectionController : MonoBehaviour, INodeSelection
{
    private Vector2 _mouseDownPosition = Vector2.zero;
    private readonly Subject<Node> _selectedNode = new Subject<Node>();

    private const float RayCastDistance = 1000;
    private const int ArtistLayer = 256;
    private const int GroupLayer = 512;

    [Inject]
    internal INavigationPresenter _navigationPresenter;

    [Inject(Id = "Camera")]
    private Transform _camera;

    [Inject(Id = "CameraTarget")]
    private Transform _cameraTarget;

    [Inject]
    internal IModeService _modeService;

    private int _raycastLayer;

    private Mode _currentMode => _modeService.CurrentMode.Value;

    public IObservable<Node> SelectedNode => _selectedNode;

    [Inject]
    internal void PostInject()
    {
        _navigationPresenter.View.Subscribe(x =>
        {
            _isSelectionCulled = (x as ISelectionInfo)?.IsSelectionCulled ?? false;
        });

        _navigationPresenter.View.Select(x =>
        {
            if (x is GalaxyPage) return GroupLayer;
            if (x is IGroupPage) return ArtistLayer;
            // Any other page gets mask 0, so the raycast hits nothing and no node can be selected.
            return 0;
        }).Subscribe(x => _raycastLayer = x);
    }

    [UsedImplicitly]
    private void Start()
    {
        this.InputArea.PointerDown.Subscribe(a =>
        {
            _mouseDownPosition = Input.mousePosition;
            _clickTimer = Time.realtimeSinceStartup;
        }).AddTo(this);

        this.InputArea.PointerUp.Where(x => !_navigationPresenter.IsNavigating.Value && Time.realtimeSinceStartup - _clickTimer <= this.ClickTimeout &&
            (Input.mousePosition.Distance(_mouseDownPosition) / Constants.ScreenDpi) < this.ClickTolerance &&
            Input.touchCount < 2).Subscribe(a =>
        {
            var node = this.GetNodeAt(Input.mousePosition);
            if (node == null) return;

            if (_isSelectionCulled)
            {
                var center = node.transform.position;
                var dot = CameraUtils.GetDotProductForDepth(center,
                    GetPositionDependingOfMode(_camera.position, center),
                    GetPositionDependingOfMode(_cameraTarget.position, center));

                // Rejects the click when the node's depth dot product is not above the current
                // mode's MinSelectionDot.
                if (dot <= _currentMode.MinSelectionDot) return;
            }

            _selectedNode.OnNext(node);
        }).AddTo(this);
    }

    public float ClickTolerance = 0.15f;
    public float ClickTimeout = 0.5f;
    private float _clickTimer;
    private bool _isSelectionCulled;
    public RectTransformInputDetection InputArea;

    private Vector3 GetPositionDependingOfMode(Vector3 position, Vector3 nodePosition)
    {
        // In chrono mode the camera and target are moved onto the node's z, so only their x and y
        // offsets affect the depth test.
        return _currentMode == Mode.Chrono ? new Vector3(position.x, position.y, nodePosition.z) : position;
    }

    private Node GetNodeAt(Vector3 position)
    {
        var ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit;
        // A miss, or a hit object without a Node component, yields null.
        return Physics.Raycast(ray, out hit, RayCastDistance, _raycastLayer) ? hit.transform.GetComponent<Node>() : null;
    }
}
