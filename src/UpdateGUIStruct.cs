/*
 * Groups a control list, a unit reference, the aspect ratio and the window so they can be passed
 * together as one object.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace SpaceTactics35
{
    class UpdateGUIStruct
    {
        public List<GLUIControl> controls;
        public ReferenceTo<Sytavia.CSpaceEngine.UnitBase> ghost;
        public double aspectRatio;
        public St35Window appWin;
    }
}
