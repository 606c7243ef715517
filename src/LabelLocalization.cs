/*
 * Gives direct access to the text of the UILabel required on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LabelLocalization : MonoBehaviour
{
	public string nonLocalizedText
	{
		get { return GetComponent<UILabel>().text; }
		set { GetComponent<UILabel>().text = value; }
	}
}
