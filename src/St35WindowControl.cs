using System;

namespace SpaceTactics35
{
    partial class St35Window
    {
        private void onControl()
        {
            throw new NotImplementedException();
        }
    }
}
