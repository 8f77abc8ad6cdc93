/*
 * Holds per-button data for a spec entry: its JSON, containers, toggle group, created buttons and
 * material items. modelnum starts at -1 and neverDown starts true.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using LitJson;

/// <summary>
/// 规格/材质按钮节点属性
/// </summary>
public class SecItemClass : MonoBehaviour
{
	public GameObject currentMainbtn;
	public GameObject materials_container;
	public GameObject Figure_container;
	public GameObject secItem_wrap;
	public ToggleGroup secItemToggleGroup;
	public int secnum;
	public JsonData jsonSec;
	public string modelTypeName = string.Empty;
	public List<GameObject> btnArr_secItem = new List<GameObject>();
	public List<ModelItemClass> currentMaterialItemList = new List<ModelItemClass>();
	public int modelnum = -1;
	public bool neverDown=true;

}
