using UnityEngine;
using UnityEngine.UI;

// The count bar of a powerup in the shop: how many of its maximum count are already unlocked.
public class PowerupBar : MonoBehaviour
{
  [SerializeField] private Image _fill;
  private int _size = 1;

  public void SetSize(int size)
  {
    _size = Mathf.Max(size, 1);
  }

  public void UpdateFillAmount(int count)
  {
    if (_fill != null)
      _fill.fillAmount = Mathf.Clamp01((float)count / _size);
  }
}
