/*
 * Shows the English sprite unless the system language is Japanese, and in Awake resizes the Image
 * to the chosen sprite's pixel rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class uguiChangeImageForLang : MonoBehaviour {
	public Image myImage;
	public Sprite spJ;
	public Sprite spE;

	void Awake(){
		if(Application.systemLanguage.ToString() != "Japanese"){
			myImage.sprite = spE;
			myImage.rectTransform.sizeDelta = new Vector2(spE.rect.width,spE.rect.height);
		}else{
			myImage.sprite = spJ;
			myImage.rectTransform.sizeDelta = new Vector2(spJ.rect.width,spJ.rect.height);
		}
	}
}
