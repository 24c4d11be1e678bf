/*
 * Singleton that runs drag and drop on a Noesis canvas. A StartDrag overload shows a floating
 * Border holding either a Path geometry or the data as content, places it under the pointer,
 * captures the mouse and, for touch input, the touch device, and then raises OnDragStart. Move
 * events reposition the box and raise OnDrag. Up events release capture, hide the box, raise
 * OnDragDrop and clear the drag state. Start must run first to find the Canvas and Floating
 * elements. HasRegisteredType answers for the union of types registered by all handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NoesisExtensions.Utilities;
using Noesis;
using UnityEngine;
using Canvas = Noesis.Canvas;

public class DragDropManager : Singleton<DragDropManager>
{
    private const float _defaultFloatWidth = 60;
    private const float _defaultFloatHeight = 60;

    private NoesisView _panel;
    private Canvas _canvas;
    private Border _floating;

    private bool _isTouchCaptured;
    private InputEventArgs _iputArgumentsOnDragStart;
    private object _dragDropData;
    /// <summary>
    /// Maps each handler to the types it registered. _registeredType is the union of these sets and
    /// is rebuilt after every change.
    /// </summary>
    private Dictionary<object, HashSet<Type>> _handlers = new Dictionary<object, HashSet<Type>>();
    private HashSet<Type> _registeredType = new HashSet<Type>();

    public event Action<object> OnDragStart;
    public event Action<object, Func<UIElement, Point>> OnDrag;
    public event Action<object, Func<UIElement, Point>> OnDragDrop;

    /// <summary>
    /// True from StartDrag until a drop clears the data. If StartDrag is passed null data, this
    /// stays false even while the box is dragged.
    /// </summary>
    public bool DragAndDropInProgress => _dragDropData != null;

    #region API
    private void Start()
    {
        _panel = GetComponent<NoesisView>();
        _canvas = _panel.Content.FindName("Canvas") as Canvas;
        _floating = _panel.Content.FindName("Floating") as Border;
    }

    /// <summary>
    /// Starts drag and drop Geometry.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="backgroundBrush"></param>
    /// <param name="iconAndBorderBrush"></param>
    /// <param name="geometry"></param>
    /// <param name="inputEventArgs"></param>
    public void StartDrag(object data, Brush backgroundBrush, Brush iconAndBorderBrush, Geometry geometry, InputEventArgs inputEventArgs)
    {
        // The geometry variant shows the Path, hides the ContentControl and always uses the fixed
        // 60 by 60 box.
        _iputArgumentsOnDragStart = inputEventArgs;

        Path path = _floating.FindName("Path") as Path;
        path.Visibility = Visibility.Visible;
        path.Data = geometry;
        path.Fill = iconAndBorderBrush;

        ContentControl ds = _floating.FindName("ContentControl") as ContentControl;
        ds.Visibility = Visibility.Hidden;

        _floating.Visibility = Visibility.Visible;
        _floating.Background = backgroundBrush;
        _floating.BorderBrush = iconAndBorderBrush;
        _floating.Width = _defaultFloatWidth;
        _floating.Height = _defaultFloatHeight;

        _dragDropData = data;

        // Calc position on canvas
        var position = _iputArgumentsOnDragStart.GetInputPosition(_canvas);
        // Centres the box on the pointer. For example, a pointer at (100, 100) puts the top-left
        // corner at (70, 70).
        position.X = position.X - _defaultFloatWidth / 2.0f;
        position.Y = position.Y - _defaultFloatHeight / 2.0f;

        Canvas.SetLeft(_floating, position.X);
        Canvas.SetTop(_floating, position.Y);

        captureMouseAndTouch();
        OnDragStart?.Invoke(_dragDropData);
    }

    /// <summary>
    /// Starts drag and drop brush.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="brush"></param>
    /// <param name="borderBrush"></param>
    /// <param name="inputEventArgs"></param>
    public void StartDrag(object data, Brush brush, Brush borderBrush, InputEventArgs inputEventArgs)
    {
        // Passes the default height before the width, matching the parameter order of the target
        // overload.
        StartDrag(data, brush, borderBrush, _defaultFloatHeight, _defaultFloatWidth, inputEventArgs);
    }

    /// <summary>
    /// Starts drag and drop brush.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="brush"></param>
    /// <param name="borderBrush"></param>
    /// <param name="boxHeight"></param>
    /// <param name="boxWidth"></param>
    /// <param name="inputEventArgs"></param>
    public void StartDrag(object data, Brush brush, Brush borderBrush, float boxHeight, float boxWidth, InputEventArgs inputEventArgs)
    {
        _iputArgumentsOnDragStart = inputEventArgs;
        var path = _floating.FindName("Path") as Path; 
        path.Visibility = Visibility.Collapsed;

        ContentControl ds = _floating.FindName("ContentControl") as ContentControl;
        ds.Visibility = Visibility.Visible;
        // The dragged data object itself becomes the content shown inside the floating box.
        ds.Content = data;

        _floating.Visibility = Visibility.Visible;
        _floating.Background = brush;
        _floating.BorderBrush = borderBrush;
        _floating.Width = boxWidth;
        _floating.Height = boxHeight;

        _dragDropData = data;

        // Calc position on canvas
        var position = _iputArgumentsOnDragStart.GetInputPosition(_canvas);
        // X gains half the width and then loses it again, so left equals the pointer's X. Top ends
        // up a full height above the pointer. For example, a 40 by 20 box at (100, 100) lands at
        // (100, 80).
        position.X = position.X + boxWidth / 2.0f;
        position.Y = position.Y - boxHeight / 2.0f;

        Canvas.SetLeft(_floating, position.X - boxWidth / 2);
        Canvas.SetTop(_floating, position.Y - boxHeight / 2);

        captureMouseAndTouch();
        OnDragStart?.Invoke(_dragDropData);
    }

    public void StartDrag(object data, Brush brush, InputEventArgs inputEventArgs)
    {
        // Uses a white border brush.
        StartDrag(data, brush, new SolidColorBrush(Noesis.Color.FromRgb(255, 255, 255)), inputEventArgs);
    }
    #endregion // API

    #region Drag & Drop events
    private void onDrag(object sender, MouseEventArgs e)
    {
        var position = e.GetPosition(_canvas);
        // Moves re-centre the box using the default 60 size, whatever size StartDrag used.
        Canvas.SetLeft(_floating, position.X - _defaultFloatWidth / 2.0f);
        Canvas.SetTop(_floating, position.Y - _defaultFloatHeight / 2.0f);

        // Listeners receive e.GetPosition, so they can ask for the pointer position relative to
        // any element.
        OnDrag?.Invoke(_dragDropData, e.GetPosition);
    }

    private void onDrop(object sender, MouseButtonEventArgs args)
    {
        // Capture is released before listeners run. The data is cleared only after OnDragDrop, so
        // listeners still see it.
        releaseTouchAndMouseForFloating();
        _floating.Visibility = Visibility.Collapsed;

        OnDragDrop?.Invoke(_dragDropData, args.GetPosition);

        _iputArgumentsOnDragStart = null;
        _dragDropData = null;
    }

    private void onTouchDrag(object sender, TouchEventArgs e)
    {
        // Marks the touch move as handled so later handlers on the event route skip it.
        e.Handled = true;
        var position = e.GetTouchPoint(_canvas);
        Canvas.SetLeft(_floating, position.X - _defaultFloatWidth / 2.0f);
        Canvas.SetTop(_floating, position.Y - _defaultFloatHeight / 2.0f);

        OnDrag?.Invoke(_dragDropData, e.GetTouchPoint);
    }


    private void onTouchDrop(object sender, TouchEventArgs args)
    {
        releaseTouchAndMouseForFloating();
        _floating.Visibility = Visibility.Collapsed;

        OnDragDrop?.Invoke(_dragDropData, args.GetTouchPoint);

        _iputArgumentsOnDragStart = null;
        _dragDropData = null;
    }
    #endregion Drag & Drop events

    /// <summary>
    /// A handler can register many types. A type registered by two handlers stays registered until
    /// both handlers remove it.
    /// </summary>
    public void RegisterType(object handler, Type type)
    {
        if (!_handlers.ContainsKey(handler))
        {
            _handlers.Add(handler, new HashSet<Type> { type });
        }
        else
        {
            _handlers[handler].Add(type);
        }

        updateRegisteredTypes();
    }

    /// <summary>
    /// An unknown handler is ignored. A handler whose set becomes empty stays in the map.
    /// </summary>
    public void UnregisterType(object handler, Type type)
    {
        if (_handlers.ContainsKey(handler))
        {
            _handlers[handler].Remove(type);
        }

        updateRegisteredTypes();
    }

    public bool HasRegisteredType(Type type)
    {
        return _registeredType.Contains(type);
    }

    private void updateRegisteredTypes()
    {
        _registeredType = new HashSet<Type>(_handlers.SelectMany(x => x.Value));
    }

    private void captureMouseAndTouch()
    {
        // Mouse handlers are attached only if capture succeeds. They are detached later only while
        // the canvas still holds mouse capture.
        if (_canvas.CaptureMouse())
        {
            _canvas.MouseMove += onDrag;
            _canvas.MouseUp += onDrop;
        }

        // Touch capture is tried only when the drag began with touch input, and the cast to
        // TouchEventArgs relies on that check.
        if (_iputArgumentsOnDragStart.IsTouchInput() && _canvas.CaptureTouch((_iputArgumentsOnDragStart as TouchEventArgs).TouchDevice))
        {
                _isTouchCaptured = true;

            _canvas.TouchMove += onTouchDrag;
            _canvas.TouchUp += onTouchDrop;
        }
    }

    private void releaseTouchAndMouseForFloating()
    {
        // Release the mouse capture.
        if (_canvas.IsMouseCaptured)
        {
            _canvas.ReleaseMouseCapture();
            _canvas.MouseMove -= onDrag;
            _canvas.MouseUp -= onDrop;
        }

        // Release the touch capture
        if (_isTouchCaptured)
        {
            // The flag records that touch handlers were attached, so release detaches them exactly
            // once.
            _isTouchCaptured = false;
            _canvas.ReleaseAllTouchCaptures();

            _canvas.TouchMove -= onTouchDrag;
            _canvas.TouchUp -= onTouchDrop;
        }
    }
}
