/*
 * Turns touches on a touch-area child into joystick input. A touch begin moves the base and knob
 * to the clamped touch point. Each move drags the knob while keeping its offset from that start
 * point inside a circle of size radius. Release tweens the knob back and then restores the
 * original layout. The touchId field links the three handlers, so only the finger that began the
 * drag drives moves and the end, and other touches are ignored until it lifts; onMove listeners
 * get the clamped offset on every move and onEnd fires on release.
 */
using FairyGUI;
using UnityEngine;
/*移动端的虚拟摇杆*/
public class JoystickModule : EventDispatcher
{
    #region Private Variable

    GObject _button;//小球对象
    GObject _touchArea;//活动范围对象
    GObject _center;//摇动中心对象

    /// <summary>
    /// Layout centre of the base, taken at construction; the release tween's completion puts the
    /// base back here.
    /// </summary>
    float _InitX;//中心摇杆的x坐标
    float _InitY;//中心摇杆的y坐标

    /// <summary>
    /// Layout centre of the knob, taken at construction and restored the same way.
    /// </summary>
    float _InitBttonX;//小球的X坐标
    float _InitBttonY;//小球的Y坐标

    /// <summary>
    /// Clamped point where the current touch began; knob offsets are measured from here and the
    /// knob tweens back to it on release.
    /// </summary>
    float _startStageX;
    float _startStageY;
    /// <summary>
    /// Previous touch point; each move adds only the movement since this point to the knob
    /// position.
    /// </summary>
    float _lastStageX;
    float _lastStageY;

    int touchId;//当前触摸的Id，-1 表示没有触摸

    /// <summary>
    /// Return tween from the last release; it is killed when a new touch begins so its completion
    /// does not move the base and knob back during the new drag.
    /// </summary>
    GTweener _tweener;
    #endregion
    #region Public Variable

    public EventListener onMove { get; private set; }
    public EventListener onEnd { get; private set; }
    /// <summary>
    /// Largest knob offset from the drag start, in the same units as the touch points; the
    /// constructor sets it to 100.
    /// </summary>
    public int radius { get; set; }
    #endregion
    //以摇杆所属组件对象来实例化摇杆
    public JoystickModule(GComponent mainView)
    {
        onMove = new EventListener(this, "onMove");
        onEnd = new EventListener(this, "onEnd");

        _button = mainView.GetChild("n1");//小球对象
        _button.visible = false;
        _touchArea = mainView.GetChild("touch");//活动范围
        _center = mainView.GetChild("n0");//摇杆本体

        _InitX = _center.x + _center.width / 2;
        _InitY = _center.y + _center.height / 2;

        _InitBttonX = _button.x + _button.width / 2;
        _InitBttonY = _button.y + _button.height / 2;

        touchId = -1;
        radius = 100;//摇杆半径
        _touchArea.onTouchBegin.Add(OnTouchBegin);
        _touchArea.onTouchMove.Add(OnTouchMove);
        _touchArea.onTouchEnd.Add(OnTouchEnd);
    }
    #region function
    /// <summary>
    /// Lets outside code start a drag with an event raised elsewhere; its data must be an
    /// InputEvent, as for the touch area's own events.
    /// </summary>
    public void Trigger(EventContext context)
    {
        OnTouchBegin(context);
    }
    #endregion
    #region Add And Delete EventCallback
    //触摸开始后触发此函数
    void OnTouchBegin(EventContext context)
    {
        if (touchId == -1)//没有正在进行的触摸时才触发，保证滑动摇杆时不会触发其他触摸
        {
            InputEvent eva = (InputEvent)context.data;
            touchId = eva.touchId;//设置摇杆Id

            if (_tweener != null)//回到中心的动画
            {
                _tweener.Kill();
                _tweener = null;
            }
            Vector2 pt = GRoot.inst.GlobalToLocal(new Vector2(eva.x, eva.y));
            float _xx = pt.x;
            float _yy = pt.y;

            // X is clamped to 0..touch-area width and Y to touch-area top..root height, so the
            // base never starts outside that box.
            if (_xx < 0)
                _xx = 0;//超出左侧 则x的值设为0
            else if (_xx > _touchArea.width)
                _xx = _touchArea.width;//超出右侧 则x设为活动范围宽度

            if (_yy > GRoot.inst.height)
                _yy = GRoot.inst.height;//超出下方 则y设为 屏幕高度
            else if (_yy < _touchArea.y)
                _yy = _touchArea.y;//超出上方 则 y设为 活动范围y 坐标

            _lastStageX = _xx;
            _lastStageY = _yy;

            _startStageX = _xx;
            _startStageY = _yy;

            _center.visible = true;
            _button.visible = true;

            // Base and knob are both centred on the touch point, so the drag starts with zero
            // offset.
            _center.SetXY(_xx - _center.width / 2, _yy - _center.height / 2);//摇杆跟随（X，Y）移动
            _button.SetXY(_xx - _button.width / 2, _yy - _button.height / 2);//按钮跟随

            float rx = _xx - _InitX;//按钮距离摇杆中心的列座标
            float ry = _yy - _InitY;//按钮距离摇杆中心的行座标

            float angle = Mathf.Atan2(ry, rx) * 180 / 3.1415926f;//计算倾斜角 暂时没啥用
            // Capturing keeps move and end events coming here even after the finger leaves the
            // touch area.
            context.CaptureTouch();
        }
    }
    //触摸结束触发
    void OnTouchEnd(EventContext context)
    {
        InputEvent eva = (InputEvent)context.data;
        if (touchId != -1 && eva.touchId == touchId)//在活动范围松开，并且不是多点触控
        {
            touchId = -1;//允许滑动Id设为无效
            // The knob tweens for 0.3 s to the drag start point, and only on completion are base
            // and knob snapped to their constructor-time positions; onEnd below fires at once,
            // before the tween ends.
            _tweener = _button.TweenMove(new Vector2(_startStageX - _button.width / 2, _startStageY - _button.height / 2), 0.3f).OnComplete(
                () =>
                {
                    _tweener = null;

                    _center.visible = true;
                    _center.SetXY(_InitX - _center.width / 2, _InitY - _center.height / 2);
                    _button.SetXY(_InitBttonX - _button.width / 2, _InitBttonY - _button.height / 2);
                });
            onEnd.Call();
        }
    }
    //摇杆移动函数
    void OnTouchMove(EventContext context)
    {
        InputEvent eva = (InputEvent)context.data;
        if (touchId != -1 && eva.touchId == touchId)
        {
            Vector2 pt = GRoot.inst.GlobalToLocal(new Vector2(eva.x, eva.y));
            float _xx = pt.x;
            float _yy = pt.y;

            float dx = _xx - _lastStageX;
            float dy = _yy - _lastStageY;
            _lastStageX = _xx;
            _lastStageY = _yy;
            // The new knob position adds the movement since the last event; its centre's offset
            // r1, r2 from the start point is then clamped.
            float nx = _button.x + dx;
            float ny = _button.y + dy;

            //距离的正负决定了X和Y轴的方向
            float r1 = nx + _button.width / 2 - _startStageX;
            float r2 = ny + _button.height / 2 - _startStageY;
            float angle = Mathf.Atan2(r2, r1);
            float angle2 = angle * 180 / 3.1415926f;

            //限制按钮 X轴在半径以内
            float Xr = radius * Mathf.Cos(angle);
            float Yr = radius * Mathf.Sin(angle);

            // Each component is capped by the matching component of radius along the same angle,
            // which puts the point on the circle. Example: radius 100 and offset (120, 160) give
            // cos 0.6 and sin 0.8, caps 60 and 80, so the knob ends at (60, 80), distance 100; an
            // offset of (30, 40) stays as it is.
            if (Mathf.Abs(r1) > Mathf.Abs(Xr))
                r1 = Xr;

            if (Mathf.Abs(r2) > Mathf.Abs(Yr))
                r2 = Yr;

            nx = _startStageX + r1;
            ny = _startStageY + r2;

            //限制按钮 在屏幕范围以内

            if (nx < 0)
            {
                // Only the left and bottom edges are clamped here; the circle limit already holds
                // the knob near the start point.
                nx = 0;
            }

            if (ny > GRoot.inst.height)
            {
                ny = GRoot.inst.height;
            }

            _button.SetXY(nx - _button.width / 2, ny - _button.height / 2);
            // Listeners get the clamped offset with its axes swapped and both signs flipped: x is
            // -r2 and y is -r1.
            onMove.Call(new Vector2(-r2, -r1));
        }
    }
    #endregion
}
