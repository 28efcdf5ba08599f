/*
 * Shows an energy bar by passing the given value straight to the fill amount of the FillImg image
 * found in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyCtrl : MonoBehaviour
{
    private Image fillImg;
    private void Awake()
    {
        var pair = GetComponent<UICtrlPair>();
        this.fillImg = pair.GetCtrlComponent<Image>("FillImg");
    }

    public void SetData(float fillAmount)
    {
        this.fillImg.fillAmount = fillAmount;
    }
}
