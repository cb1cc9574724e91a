/*
 * Holds static data shared by every scene: a table of sprite names addressed by position, the path
 * prefix for loading numbered PNGs, a colour table for level 2, a level counter and a map-refresh
 * flag. Static fields belong to no scene object, so their values survive scene loads.
 */
using UnityEngine;

public class Info {
//	图片名称。包括背景，其中null为不需要替换的图片。
	public static string[] _rewordPixNames = {"color_1","color_3","color_5","color_7","color_9","color_11","color_13","color_15","color_17","color_19"
	,"touming2","touming2","touming2","touming2","touming2","touming2","touming2","touming2","touming2","touming2","touming2","touming2",
"touming2","touming2","touming2","mousebilibilicolor_01","mousebilibilicolor_03","mousebilibilicolor_05","mousebilibilicolor_07",
"mousebilibilicolor_09","mousebilibilicolor_11","mousebilibilicolor_13","mousebilibilicolor_15","mousebilibilicolor_17","mousebilibilicolor_19"
,"tiezhi_01","tiezhi_03","tiezhi_05","tiezhi_07","tiezhi_09","tiezhi_11","tiezhi_13","tiezhi_15","tiezhi_17","tiezhi_19","tiezhi_21","tiezhi_23",
"tiezhi_25","tiezhi_27","tiezhi_29","facecolor_01","facecolor_03","facecolor_05","facecolor_07","facecolor_09","facecolor_11",
"facecolor_13","facecolor_15","facecolor_17","facecolor_19","touming2","touming2","touming2","touming2","touming2","touming2","touming2","touming2",
"touming2","touming2","touming2","touming2","touming2","touming2","touming2","Stickercolor_01","Stickercolor_03","Stickercolor_05",
"Stickercolor_07","Stickercolor_09","Stickercolor_11","Stickercolor_13","Stickercolor_15","Stickercolor_17","Stickercolor_19","Stickercolor_21",
"tiezhi_01","tiezhi_03","tiezhi_05","tiezhi_07","tiezhi_09","tiezhi_11","tiezhi_13","tiezhi_15","tiezhi_17","tiezhi_19","tiezhi_21","tiezhi_23",
"tiezhi_25","tiezhi_27","tiezhi_29","eyelashcolor_01","eyelashcolor_03","eyelashcolor_05","eyelashcolor_07","eyelashcolor_09",
"eyelashcolor_11","eyelashcolor_13","eyelashcolor_15","eyelashcolor_17","eyelashcolor_19","flowerIcon_1","flowerIcon_3","flowerIcon_5",
"flowerIcon_7","flowerIcon_9","flowerIcon_11","flowerIcon_13"};

	/// <summary>
	/// MSpriteCanChange and MPainterCanChange prepend this to path + index + ".png", for example
	/// prefix + "bg" + 3 + ".png".
	/// </summary>
	public static string _streamPath;

	/// <summary>
	/// Fifteen colours stored as 0–255 components in Vector3, not 0–1 Color values, so building a
	/// Unity Color needs each part divided by 255.
	/// </summary>
	public static Vector3[] _level2Colors = {new Vector3(217,193,18),new Vector3(217,66,18),new Vector3(215,18,217),new Vector3(25,18,217),
	new Vector3(18,152,217),new Vector3(18,217,156),new Vector3(18,217,23),new Vector3(155,217,18),new Vector3(223,185,42),new Vector3(64,0,22)
	,new Vector3(39,173,12),new Vector3(167,100,13),new Vector3(17,13,167),new Vector3(13,113,167),new Vector3(172,140,80)
	};
	
	public static int _levelCount = 0;

	public static bool _isUpdateMap = false;
	
}
