using System;

using System.Drawing;
using System.Windows.Forms;

using Sytavia;
using Sytavia.OGL;

namespace SpaceTactics35
{
    /// <summary>
    /// Mutable box around a value, so several holders can share and update one value of a value
    /// type.
    /// </summary>
    class ReferenceTo<T>
    {
        public T content;
        public ReferenceTo(T t) 
        {
            content = t;
        }
    }

    /// <summary>
    /// Represents a mouse controlled graphics object on OpenGL screen
    /// </summary>
    abstract class GLUIControl
    {
        protected double left; // coordinates
        protected double top;
        protected double width; // with and height of this control
        protected double height;
        /// <summary>
        /// Set and cleared by the subclasses' mouse handlers, read by isPressed.
        /// </summary>
        protected bool pressed; // flag if user pressed the mouse button while it's over the button
        private bool mouseIn; // flag if the mouse is inside of this control

        protected GLUIControl(double x1, double y1, double width, double height)
        {
            this.left = x1;
            this.top = y1;
            this.width = width;
            this.height = height;
        }

        public delegate void ClickCallback(Object parameters);

        public bool isPressed() { return pressed; }

        protected virtual bool onMouseDown(double x, double y, MouseEventArgs e) { return false; }
        protected virtual bool onMouseUp(double x, double y, MouseEventArgs e) { return false; }
        protected virtual bool onMouseOver(double x, double y, MouseEventArgs e) { return false; }
        protected virtual bool onMouseOut(double x, double y, MouseEventArgs e) { return false; }
        protected virtual bool onMouseMove(double x, double y, MouseEventArgs e) { return false; }

        /// <summary>
        /// Draws the GUI control
        /// </summary>
        /// <returns>
        /// true to interrupt drawing
        /// </returns>
        public virtual bool draw() { return false; }

        /// <summary>
        /// Maintenance tasks of this control 
        /// </summary>
        internal void control() { }

        /// <summary>
        /// Passed to GUI control any occurred mouse up event, ignores clicks on other controls.
        /// </summary>
        internal bool transmitMouseUp(double x, double y, MouseEventArgs e)
        {
            // Only releases over the control reach onMouseUp; a release outside ends the press.
            if (left <= x && x <= left + width && top <= y && y <= top + height)
                return onMouseUp(x, y, e);
            pressed = false;
            return false;
        }

        /// <summary>
        /// Passed to GUI control any occurred mouse down event, ignores clicks on other controls.
        /// </summary>
        internal bool transmitMouseDown(double x, double y, MouseEventArgs e)
        {
            if (left <= x && x <= left + width && top <= y && y <= top + height)
                return onMouseDown(x, y, e);
            return false;
        }

        /// <summary>
        /// Passes the mouse move events to this control.
        /// It also generates required mouse-over and mouse-out events.
        /// </summary>
        internal bool transmitMouseMove(double x, double y, MouseEventArgs e)
        {
            // Edges count as inside, matching the down and up hit tests.
            bool isInside = left <= x && x <= left + width && top <= y && y <= top + height;
            // mouseIn is updated before the handler runs, so an enter or leave event fires once
            // per crossing and later moves inside go to onMouseMove.
            if (mouseIn && !isInside)
            {
                mouseIn = isInside;
                return onMouseOut(x, y, e);
            }
            else if (!mouseIn && isInside)
            {
                mouseIn = isInside;
                return onMouseOver(x, y, e);
            }
            else if (mouseIn)
            {
                return onMouseMove(x, y, e);
            }
            return false;
        }
    }

    /// <summary>
    /// A simply clickable text link!
    /// </summary>
    class GLUILinkText : GLUIControl
    {
        protected string text; // text of this control

        protected TextureFont font; // font of this control
        protected static TextureFont fontLink; // user changeable default font

        protected MouseAction clickAction;
        protected MouseAction dragAction;

        protected Object clickArgs;
        protected Object dragArgs;

        public GLUILinkText(double left, double top, double width, double height, String str, TextureFont tf)
            : base(left, top, width, height)
        {
            text = str;
            font = tf;
        }

        /// <summary>
        /// Uses the shared default font as it is at construction time; changing currentFont later
        /// does not restyle existing links.
        /// </summary>
        public GLUILinkText(double left, double top, double width, double height, String str)
            : this(left, top, width, height, str, fontLink) { }

        /// <summary>
        /// Default font of the link texts.
        /// </summary>
        public static TextureFont currentFont
        {
            set { fontLink = value; }
            get { return fontLink; }
        }

        protected override bool onMouseDown(double x, double y, MouseEventArgs e)
        {
            pressed = true;
            return true;
        }

        protected override bool onMouseMove(double x, double y, MouseEventArgs e)
        {
            // Moves inside without a press are still reported as handled.
            if (!pressed)
                return true;

            // With no drag action a pressed move is left unhandled, so the caller may pass it on.
            if (dragAction == null)
                return false;

            // Offsets are relative to the control's top-left corner, e.g. x 130 on a control at
            // left 100 gives 30.
            dragAction(dragArgs, e, x - left, y - top);
            return true;
        }

        protected override bool onMouseUp(double x, double y, MouseEventArgs e)
        {
            // A click fires only when the press also began inside this control and no move has
            // left it since.
            if (pressed && clickAction != null) clickAction(clickArgs, e, x - left, y - top);
            pressed = false;
            return true;    
        }

        protected override bool onMouseOut(double x, double y, MouseEventArgs e)
        {
            // Leaving the control cancels the press, so dragging out and releasing elsewhere never
            // clicks.
            pressed = false;
            return true;
        }

        public override bool draw()
        {
            Color colour;
            if (pressed) colour = Color.Yellow;
                else colour = Color.Green;

            Texture.BindNone();
            OpenGL.DrawRectangle(colour,(float)left, (float)top, (float)(left+width), (float)(top+height));

            // Text is drawn from the top-left corner and is not clipped to the control's size.
            font.DrawText((float)left, (float)top, text);

            // Returning true tells the caller to stop drawing further controls.
            return true;
        }

        public void setClickAction(MouseAction ca, Object args)
        {
            clickAction = ca;
            clickArgs = args;
        }

        internal void setDragAction(MouseAction action, Object args)
        {
            dragAction = action;
            dragArgs = args;
        }
    }
}
