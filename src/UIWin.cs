using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIWin : MonoBehaviour
{
    public Image fade;
    public Image yay;

    /// <summary>
    /// After one second, fades the fade image in over one second, then the yay image one second
    /// after that.
    /// </summary>
    public void OnWin() {
        DOVirtual.DelayedCall(1, () =>
        {
            fade.DOFade(1, 1);
            yay.DOFade(1, 1).SetDelay(1);

        });
    }
}
