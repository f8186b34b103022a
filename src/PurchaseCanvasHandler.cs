/*
 * Shows a purchase message canvas. Awake puts this instance in the static pch so other code can
 * call OpenCanvasWithText, hides the canvas and hooks the OK button to hide it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseCanvasHandler : MonoBehaviour
{

    public Text purchaseText;
    public Canvas purchaseCanvas;

    public static PurchaseCanvasHandler pch;
    public Button okButton, removeAdsButton;



    // Awake is called when the script instance is being loaded
    void Awake()
    {
        pch = this;
        purchaseCanvas.gameObject.SetActive(false);
        // No listener is added to removeAdsButton here.
        okButton.onClick.AddListener(OkButtonClick);
    }

    private void OkButtonClick() {purchaseCanvas.gameObject.SetActive(false);}

    public void OpenCanvasWithText(string text)
    {        
       purchaseCanvas.gameObject.SetActive(true);
       purchaseText.text = text;
    }

}
