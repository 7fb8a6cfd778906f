/*
 * Fades and shrinks one glossary page according to a distance value the caller passes to
 * UpdateBasedOnDistance.
 */
using UnityEngine;
using UnityEngine.UI;
using Dandara.Audio;

public class GlossaryPage : ScrollSnapPage 
{
	public RectTransform rect;
	public RectTransform content;
	public Text textDescription;
	public Text textTitle;
	public Image imageRibbon;
	public RectTransform rectIcon;
	public Image imageIcon;

	private Shadow _titleShadow;
	private Shadow _descShadow;

	Vector2 maxContentSize = new Vector2 (150f, 190f);
	Vector2 minContentSize = new Vector2 (90f, 114f);

	void Start()
	{
		// The shadows are optional; if one is missing, its fade is skipped.
		_titleShadow = textTitle.GetComponent<Shadow>();
		_descShadow = textDescription.GetComponent<Shadow>();
	}

	public void UpdateBasedOnDistance(float distance)
	{
		if (_titleShadow != null)
		{
			_titleShadow.effectColor = new Color(_titleShadow.effectColor.r, _titleShadow.effectColor.g, _titleShadow.effectColor.b, Mathf.Clamp(1f - distance * 3, 0f, 1f));
		}
		if (_descShadow != null)
		{
			_descShadow.effectColor = new Color(_descShadow.effectColor.r, _descShadow.effectColor.g, _descShadow.effectColor.b, Mathf.Clamp(1f - distance * 3, 0f, 1f));
		}

		// Text and shadow alpha is 1 - 3 × distance, clamped to 0..1, so they are fully faded by
		// distance 1/3. For example, distance 0.2 gives alpha 0.4, while the ribbon, using 1 -
		// distance, keeps 0.8.
		textTitle.color = new Color(textTitle.color.r, textTitle.color.g, textTitle.color.b, Mathf.Clamp(1f - distance * 3, 0f, 1f));
		textDescription.color = new Color(textDescription.color.r, textDescription.color.g, textDescription.color.b, Mathf.Clamp(1f - distance * 3, 0f, 1f));
		imageRibbon.color = new Color(imageRibbon.color.r, imageRibbon.color.g, imageRibbon.color.b, Mathf.Clamp(1f - distance, 0f, 1f));
		// Size moves from 150x190 at distance 0 to 90x114 at distance 1, so distance 0.2 gives
		// 138x174.8. The icon moves up from y -70 by 5 per unit of distance, and its alpha never
		// drops below 0.6.
		content.sizeDelta = new Vector2(maxContentSize.x - (maxContentSize.x - minContentSize.x) * distance, maxContentSize.y - (maxContentSize.y - minContentSize.y) * distance);
		rectIcon.anchoredPosition = new Vector2(rectIcon.anchoredPosition.x, -70 + distance * 5f);
		imageIcon.color = new Color(imageIcon.color.r, imageIcon.color.g, imageIcon.color.b, Mathf.Clamp(1f - distance, 0.6f, 1f));
	}

}
