using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace rootcap.Views;

/// <summary>
/// Full-screen overlay that lets the user drag-select a rectangular region.
/// Returns the selected bounds in physical pixels via <see cref="ResultTask"/>.
/// </summary>
public partial class RegionSelectionOverlay : Window
{
    private Point _startPoint;
    private bool _isDragging;
    private readonly TaskCompletionSource<Rect?> _resultTcs = new();

    /// <summary>
    /// Completes with the selected region in physical pixels, or null if cancelled.
    /// </summary>
    public Task<Rect?> ResultTask => _resultTcs.Task;

    public RegionSelectionOverlay()
    {
        InitializeComponent();

        // Cover the entire virtual desktop (multi-monitor)
        Left = SystemParameters.VirtualScreenLeft;
        Top = SystemParameters.VirtualScreenTop;
        Width = SystemParameters.VirtualScreenWidth;
        Height = SystemParameters.VirtualScreenHeight;
    }

    /// <summary>
    /// Starts a new drag at the press point with a zero-size rectangle, so an outline from an
    /// earlier drag never flashes.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        _startPoint = e.GetPosition(SelectionCanvas);
        _isDragging = true;

        System.Windows.Controls.Canvas.SetLeft(SelectionRect, _startPoint.X);
        System.Windows.Controls.Canvas.SetTop(SelectionRect, _startPoint.Y);
        SelectionRect.Width = 0;
        SelectionRect.Height = 0;
        SelectionRect.Visibility = Visibility.Visible;

        // Capture keeps move and release events coming to this window until the button is
        // released.
        CaptureMouse();
        e.Handled = true;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (!_isDragging) return;

        var current = e.GetPosition(SelectionCanvas);

        // Uses min and absolute difference so dragging up or left still gives a positive width and
        // height.
        var x = Math.Min(_startPoint.X, current.X);
        var y = Math.Min(_startPoint.Y, current.Y);
        var w = Math.Abs(current.X - _startPoint.X);
        var h = Math.Abs(current.Y - _startPoint.Y);

        System.Windows.Controls.Canvas.SetLeft(SelectionRect, x);
        System.Windows.Controls.Canvas.SetTop(SelectionRect, y);
        SelectionRect.Width = w;
        SelectionRect.Height = h;

        e.Handled = true;
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        // A release with no matching press on this window is ignored.
        if (!_isDragging) return;

        _isDragging = false;
        ReleaseMouseCapture();

        var endPoint = e.GetPosition(SelectionCanvas);

        // Normalized rect in WPF logical coordinates (relative to this window)
        var x = Math.Min(_startPoint.X, endPoint.X);
        var y = Math.Min(_startPoint.Y, endPoint.Y);
        var w = Math.Abs(endPoint.X - _startPoint.X);
        var h = Math.Abs(endPoint.Y - _startPoint.Y);

        // Minimum 5×5 logical pixels to avoid accidental tiny selections
        if (w < 5 || h < 5)
        {
            // A selection under the minimum completes as null, the same result as a cancel.
            _resultTcs.TrySetResult(null);
            Close();
            e.Handled = true;
            return;
        }

        // --- DPI conversion: WPF logical → physical ---
        var hwndSource = PresentationSource.FromVisual(this);
        if (hwndSource?.CompositionTarget == null)
        {
            _resultTcs.TrySetResult(null);
            Close();
            e.Handled = true;
            return;
        }

        var matrix = hwndSource.CompositionTarget.TransformToDevice;

        // Adds the window offset to make the point screen-relative, since the virtual desktop may
        // start at a negative coordinate, then scales it to device pixels: at 150% DPI, logical
        // (100, 40) becomes (150, 60).
        var physicalTopLeft = matrix.Transform(new Point(x + Left, y + Top));
        // Converts the size as a point, which holds only while the device matrix is a pure scale
        // with no translation.
        var physicalSize = matrix.Transform(new Point(w, h));

        var physicalRect = new Rect(
            physicalTopLeft.X,
            physicalTopLeft.Y,
            physicalSize.X,
            physicalSize.Y);

        // TrySetResult because OnClosed also completes the task; whichever runs first sets the
        // result.
        _resultTcs.TrySetResult(physicalRect);
        Close();
        e.Handled = true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // Escape during a drag also ends the drag and drops the mouse capture.
            _isDragging = false;
            ReleaseMouseCapture();
            _resultTcs.TrySetResult(null);
            Close();
            e.Handled = true;
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        // Closed any other way (e.g. Alt+F4): complete as cancelled so awaiting callers don't hang
        _resultTcs.TrySetResult(null);
        base.OnClosed(e);
    }
}
