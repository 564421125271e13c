using System.Drawing;
using System.Windows.Forms;

namespace SYREDOR.Forms
{
    /// <summary>
    /// Индикатор-лампа: Signaled - зелёная, NoSignaled - красная, Off - серая
    /// (как GREEN, RED, OFF в DiodState).
    /// </summary>
    public class LedControl : Control
    {
        private LedState _state = LedState.Off;

        public LedControl()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                          ControlStyles.UserPaint, true);
            this.Size = new Size(13, 13);
        }

        public LedState State
        {
            get { return this._state; }
            set
            {
                this._state = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Color color;
            switch (this._state)
            {
                case LedState.Signaled:
                    color = Color.Green;
                    break;
                case LedState.NoSignaled:
                    color = Color.Red;
                    break;
                default:
                    color = Color.Gray;
                    break;
            }
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (var brush = new SolidBrush(color))
            {
                e.Graphics.FillEllipse(brush, 0, 0, this.Width - 1, this.Height - 1);
            }
            e.Graphics.DrawEllipse(Pens.Black, 0, 0, this.Width - 1, this.Height - 1);
        }
    }
}
