/*
 * Keeps a row of Count month labels cloned from Template and, every frame, assigns them
 * consecutive months starting FirstMonthDelta months before the month of CurrentDate. Each label
 * is placed where its month's Z projects through the camera. Changing Count destroys and recreates
 * all the labels.
 */
using UnityEngine;
using Zenject;
using Silphid.Showzup;
using UniRx;
using System;
using Silphid.Extensions;

public class ChronoMonths : MonoBehaviour
{
    [Inject] private IDeviceOrientationController _deviceOrientation;

    private RectTransform _canvasTransform;
    private bool _isPortrait;

    public ChronoMonth Template;
    public Transform Parent;

    [SerializeField] private float _offset = 155;

    [Inject] internal IChronoSystem ChronoSystem;
    [Inject] internal IChronoInput ChronoInput;
    [Inject] internal Camera Camera;

    public IntReactiveProperty Count = new IntReactiveProperty(5);
    public int FirstMonthDelta = -4;

    private readonly System.Collections.Generic.List<ChronoMonth> _months = new System.Collections.Generic.List<ChronoMonth>();

    public float Offset
    {
        get { return _offset; }
        set { _offset = value; }
    }

    [JetBrains.Annotations.UsedImplicitly]
    private void Start()
    {
        _canvasTransform = transform.GetComponentInParent<Canvas>().GetComponent<RectTransform>();

        // Subscribing emits the current Count, so the initial labels are created here.
        Count.Subscribe(RecreateMonths).AddTo(this);
        // Only the two portrait orientations count as portrait; every other value uses the
        // horizontal layout.
        _deviceOrientation.Orientation.Subscribe(o => _isPortrait = o == DeviceOrientation.Portrait || o == DeviceOrientation.PortraitUpsideDown).AddTo(this);
    }

    private void RecreateMonths(int count)
    {
        _months.ForEach(x => Destroy(x.gameObject));
        _months.Clear();

        for (int i = 0;  i < count; i++)
            AddMonth();
    }

    private void AddMonth()
    {
        var gameObject = Instantiate(Template.gameObject, Parent);
        gameObject.SetActive(true);
        _months.Add(gameObject.GetComponent<ChronoMonth>());
    }

    internal void Update()
    {
        var now = ChronoInput.CurrentDate.Value;
        // Example: with Count 5 and FirstMonthDelta -4, a current date in month 6 labels months 2
        // through 6, each on its first day.
        var firstOfMonth = new DateTime(now.Year, now.Month, 1);
        var minDate = firstOfMonth.AddMonths(FirstMonthDelta);

        _months.ForEach((i, month) => UpdateMonth(month, minDate.AddMonths(i)));
    }

    private void UpdateMonth(ChronoMonth month, DateTime date)
    {
        month.Date.Value = date;
        month.Position.Value = GetPosition(date);
    }

    private Vector2 GetPosition(DateTime date)
    {
        var z = ChronoSystem.GetZFromDate(date);
        var pos = Camera.WorldToViewportPoint(new Vector3(0, 0, z));
        // Viewport coordinates run from 0 to 1 and are scaled by the canvas size; portrait keeps x
        // at Offset and moves y, while landscape keeps y at -Offset and moves x.
        return _isPortrait
            ? new Vector2(Offset, pos.y * _canvasTransform.sizeDelta.y)
            : new Vector2(pos.x * _canvasTransform.sizeDelta.x, -Offset);
    }
}
