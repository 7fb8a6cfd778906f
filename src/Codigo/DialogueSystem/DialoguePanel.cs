namespace DialogueSystem
{
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Esse script nao mexe com a pilha de dialogos.
	/// Apenas implementa os métodos de mudar os diálogos
	/// em cada caixa.
	/// </summary>
	public class DialoguePanel : MonoBehaviour
	{
		public DialogueBox leftBox;
		public DialogueBox rightBox;
		public DialogueBox noImageBox;

		private Dictionary<DialogueSide, DialogueBox> _dicBox;
        
		public void Awake()
		{
			_dicBox = new Dictionary<DialogueSide, DialogueBox>(3);
			if (leftBox != null) _dicBox.Add(DialogueSide.LeftSide, leftBox);
			if (rightBox != null) _dicBox.Add(DialogueSide.RightSide, rightBox);
			if (noImageBox != null) _dicBox.Add(DialogueSide.NoImage, noImageBox);
		}

		public void ChangeImage(Sprite newImage, DialogueSide side)
		{
			if (!_dicBox.ContainsKey(side)) {
				side = _dicBox.First().Key;	// Qualquer lugar que eu colocar, ele vai usar a primeira caixa
			}
			_dicBox[side].ChangeImage(newImage);
		}

		public void SetName(string name, DialogueSide side)
		{
			if (!_dicBox.ContainsKey(side)) {
				side = _dicBox.First().Key;	// Qualquer lugar que eu colocar, ele vai usar a primeira caixa
			}
			_dicBox[side].SetName(name);
		}

		public void SetText(string str, DialogueSide side)
		{
			if (!_dicBox.ContainsKey(side)) {
				side = _dicBox.First().Key;	// Qualquer lugar que eu colocar, ele vai usar a primeira caixa
			}
			_dicBox[side].SetText(str);
		}

		public void AddLetter(char letter, DialogueSide side)
		{
			if (!_dicBox.ContainsKey(side)) {
				side = _dicBox.First().Key;	// Qualquer lugar que eu colocar, ele vai usar a primeira caixa
			}
			_dicBox[side].AddLetter(letter);
		}

		public void Appear(DialogueSide side)
		{
			if (!_dicBox.ContainsKey(side)) {
				side = _dicBox.First().Key;	// Qualquer lugar que eu colocar, ele vai usar a primeira caixa
			}
			foreach (var pair in _dicBox) {
				if (pair.Key == side) {
					pair.Value.Appear();
				} else {
					pair.Value.Hide();
				}
			}
		}

		public bool IsOn(DialogueSide side)
		{
			if (!_dicBox.ContainsKey(side)) {
				side = _dicBox.First().Key;	// Qualquer lugar que eu colocar, ele vai usar a primeira caixa
			}
			return _dicBox[side].IsOn();
		}

		public void ShowSkipFeedback(DialogueSide side)
		{
			if (!_dicBox.ContainsKey(side)) {
				side = _dicBox.First().Key;	// Qualquer lugar que eu colocar, ele vai usar a primeira caixa
			}
			_dicBox[side].EnableSkipFeedback();
		}

		public void HideSkipFeedback(DialogueSide side)
		{
			if (!_dicBox.ContainsKey(side)) {
				side = _dicBox.First().Key;	// Qualquer lugar que eu colocar, ele vai usar a primeira caixa
			}
			_dicBox[side].DisableSkipFeedback();
		}

		public void Hide()
		{
			foreach (var pair in _dicBox) {
				pair.Value.Hide();
			}
		}
	}
}
