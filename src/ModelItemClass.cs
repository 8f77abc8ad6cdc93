/*
 * Holds per-button data for a style or material entry: its JSON, toggle groups, wrapper objects,
 * part model and the button lists it created.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using LitJson;

/// <summary>
/// 款式/材质按钮节点属性
/// </summary>
public class ModelItemClass : MonoBehaviour
{
	public bool haveFig;
	public GameObject modelItem_wrap;
	public GameObject figItem_wrap;
	public ToggleGroup modelItemToggleGroup;
	public ToggleGroup figItemToggleGroup;
	public int num;
	public JsonData jsonModel;
	public JsonData jsonFig;
	public GameObject partModel;
	public List<GameObject> btnArr_materialItem = new List<GameObject>();
	public List<GameObject> btnArr_figItem = new List<GameObject>();
	
}
