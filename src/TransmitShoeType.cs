/*
 * Holds material-button data: wrapper, toggle group, shoe part, first texture, sprites keyed by
 * int, and material buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 材质按鈕屬性
/// </summary>
public class TransmitShoeType : MonoBehaviour
{
	public GameObject btn_wrap;
	public ToggleGroup btnToggle;
	public GameObject shoePart;
	public int num;
	public Texture2D firstTexture;
	public Dictionary<int,Sprite> thumbImage=new Dictionary<int, Sprite>();
	public List<GameObject> btn_materials = new List<GameObject>();
}
