using System.Windows.Forms;

namespace Cymevio.Database.Monitoring
{
    // Hides workbench controls before they are disposed; the animator is kept for its decorations.
    public class AnimationHelper
    {
        private readonly AnimatorNS.Animator animator;

        public AnimationHelper(AnimatorNS.Animator animator)
        {
            this.animator = animator;
        }

        public void AnimationHide(Control control)
        {
            if (control != null && !control.IsDisposed)
                control.Visible = false;
        }
    }
}
