/*
 * Defines a mouse-handler callback taking a context object, event data and coordinates.
 */
using System;
using System.Windows.Forms;
using Sytavia.OGL;

namespace SpaceTactics35
{
    public delegate void MouseAction(Object args, MouseEventArgs e, double x, double y);
}
