// Stand-in for AnimatorNS written for this project: controls are shown and hidden without animation.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AnimatorNS {
    public enum DecorationType { None }
    public enum AnimationType { VertSlide }

    public class Animation {
        public bool AnimateOnlyDifferences { get; set; }
        public PointF BlindCoeff { get; set; }
        public PointF MosaicCoeff { get; set; }
        public PointF MosaicShift { get; set; }
        public PointF ScaleCoeff { get; set; }
        public PointF SlideCoeff { get; set; }
        public float LeafCoeff { get; set; }
        public float MaxTime { get; set; }
        public float MinTime { get; set; }
        public float RotateCoeff { get; set; }
        public float RotateLimit { get; set; }
        public float TimeCoeff { get; set; }
        public float TransparencyCoeff { get; set; }
        public int MosaicSize { get; set; }
        public Padding Padding { get; set; }
    }

    public class Animator : Component {
        public Animator() { }
        public Animator(IContainer container) { container?.Add(this); }
        public AnimationType AnimationType { get; set; }
        public Cursor Cursor { get; set; }
        public Animation DefaultAnimation { get; set; }
        public void SetDecoration(Control control, DecorationType decoration) { }
        /// <summary>
        /// Visibility changes at once and the parallel and animation arguments are ignored; the
        /// real Animator's Show and Hide return while the animation still runs, and only ShowSync
        /// and HideSync wait for it.
        /// </summary>
        public void Show(Control control, bool parallel = false, Animation animation = null) { control.Visible = true; }
        public void Hide(Control control, bool parallel = false, Animation animation = null) { control.Visible = false; }
        public void ShowSync(Control control, bool parallel = false, Animation animation = null) { control.Visible = true; }
        public void HideSync(Control control, bool parallel = false, Animation animation = null) { control.Visible = false; }
    }
}
