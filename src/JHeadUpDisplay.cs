using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// A label that follows its target on the screen and hides itself when its timer runs out.
    /// </summary>
    public class JHeadUpDisplay : MonoBehaviour
    {
        public JHeadUpDisplayCanvas HudCanvas;
        public Transform TargetTM;
        public float Timer;

        public void Update()
        {
            if (TargetTM && HudCanvas)
                transform.position = HudCanvas.Camera.WorldToScreenPoint(TargetTM.position);

            Timer -= Time.deltaTime;
            if (Timer <= 0)
                gameObject.SetActive(false);
        }
    }
}
