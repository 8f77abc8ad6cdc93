/*
 * Holds one product spec parsed from JSON. GetSpecInfo reads the name, the thumbnail id and each
 * vals entry into a ValsInfo, and the two dictionaries tie UI buttons to part or material data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
public class SpecInfo
{
	public bool isDetail = false;
	public bool isMaterial = false;
	public GameObject mainBtn;
	public string name = string.Empty;
	public Dictionary<GameObject,DetailsInfo> btnAndDetailsInfo = new Dictionary<GameObject, DetailsInfo> ();
	public Dictionary<GameObject,MaterialsInfo> btnAndmaterialsInfo = new Dictionary<GameObject, MaterialsInfo>();
	public GameObject thumbMenu;
	public Texture thumbImage;
	public string thumb_file_id = string.Empty;
	public int valCount;
	public ToggleGroup ToggleGroupSpec;
	public List<ValsInfo> valsinfo = new List<ValsInfo>();

	public void GetSpecInfo(JsonData json)
	{
		name = (string)json ["name"];
		JsonData valjson = json ["vals"];
		thumb_file_id = (string)json ["thumb_file_id"];
		// Values are appended without clearing, so calling GetSpecInfo twice duplicates them.
		for (int i = 0; i < valjson.Count; i++) 
		{
			ValsInfo Val = new ValsInfo ();
			Val.GetValsInfo (valjson [i]);
			valsinfo.Add (Val);
		}
		valCount = valjson.Count;
	}
}
public class ValsInfo
{
	public bool isDetailAlone = false;
	public bool isMaterialAlone = false;
	public string id = string.Empty;
	public string name = string.Empty;
	public GameObject btn;

	public void GetValsInfo(JsonData json)
	{
		// id is read with ToString so numeric ids work; name must be a JSON string.
		id = json ["id"].ToString();
		name = (string)json ["name"];
	}
}
