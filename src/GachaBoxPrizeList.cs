/*
 * Builds and switches the prize lists of a box gacha dialog that keeps one grid per button type. A
 * subclass registers each grid with SetInitializPrizeData and then calls SetGrid when a button is
 * chosen. SetGrid fills that grid from the "gacha_box_prize" master rows whose box_gacha_id equals
 * the gacha's id, hides every registered grid and shows only the chosen one. Each row becomes a
 * copy of listPrefab, and its GachaBoxPrizeListIn component draws the prize.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GachaBoxPrizeList : GachaDataApply
{
	public GameObject listPrefab;
	protected UIScrollView uiScrollView = null;
	protected enum ButtonType
	{
		None,
		Normal,
		Premium
	};
	protected ButtonType clickButtonType = ButtonType.None;
	
	/// <summary>
	/// Both dictionaries are keyed by button type: the first holds whether that grid has been
	/// filled, the second holds the grid itself. SetGrid ignores any type that was not registered
	/// here.
	/// </summary>
	protected Dictionary<ButtonType, bool> dictPrizeInitialize = new Dictionary<ButtonType, bool>();
	protected Dictionary<ButtonType, UIGrid> dictPrizeGrid = new Dictionary<ButtonType, UIGrid>();
	
	public abstract void Draw();
	
	public override void Close( GameObject go )
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		
		base.Close( gameObject );
	}
	
	protected void SetInitializPrizeData( ButtonType buttonType, UIGrid uiGrid )
	{
		// Registering a type again clears its flag, so the next SetGrid call rebuilds that grid.
		dictPrizeInitialize[ buttonType ] = false;
		dictPrizeGrid [ buttonType ] = uiGrid;
	}
	
	protected void SetGrid( ButtonType buttonType, GachaMaster gachaMaster )
	{
		if( !dictPrizeGrid.ContainsKey( buttonType ) )
			return;
		
		// 未初期化だったら初期化する
		if( !dictPrizeInitialize.IsMatch( buttonType, ( v ) => { return v == true; } ) )
		{		
			// The grid is built only the first time its type is selected; later selections only
			// switch which grid is visible.
			SetGridList( dictPrizeGrid[ buttonType ], GetPrizeList( gachaMaster ) );
			dictPrizeInitialize[ buttonType ] = true;
		}
		// 全て隠す
		foreach( KeyValuePair<ButtonType, UIGrid> pair in dictPrizeGrid )
		{
			pair.Value.gameObject.SetActive( false );
		}
		// 指定したグリッドを表示する
		dictPrizeGrid [ buttonType ].gameObject.SetActive( true );
		dictPrizeGrid [ buttonType ].repositionNow = true;
		uiScrollView.ResetPosition();
	}
	
	protected List<Dictionary<string,string>> GetPrizeList( GachaMaster gachaMaster )
	{
		List<Dictionary<string,string>> list = GameData.masterData.GetList( "gacha_box_prize" );
		
		// Ids are compared as strings, so the master value must equal gachaMaster.id.ToString()
		// exactly. When no rows match, the list and the grid are empty.
		List<Dictionary<string,string>> listExtract = list.FindAll(
			d => d[ "box_gacha_id" ] == gachaMaster.id.ToString() );
		return listExtract;
	}
	
	protected void SetGridList( UIGrid uiGrid, List<Dictionary<string,string>> listPrize )
	{
		Vector3 position = new Vector3( 0f, 0f, 0f );
		Vector3 scale = new Vector3( 1f, 1f, 1f );
		Quaternion rotation = Quaternion.identity;
		
		int i = 1;
		
		// 初期化
		int childCount = uiGrid.transform.childCount;
		// Old rows are destroyed before new ones are added, so a rebuild does not stack entries on
		// top of the old ones.
		if( 0 < childCount )
		{
			for( int index = 0; index < childCount; index++ ) 
			{
				Destroy( uiGrid.transform.GetChild(index).gameObject );
			}
		}
		// プレハブを生成
		foreach( GachaBoxPrize record in listPrize )
		{
			// プレハブから出現物の項目を作成
			GameObject viewList = Instantiate( listPrefab ) as GameObject;
			viewList.transform.parent = uiGrid.transform;
			viewList.transform.localPosition = position;
			viewList.transform.localRotation = rotation;
			viewList.transform.localScale = scale;
			// Names run ListNo10001, ListNo10002 and so on. The 10000 offset keeps every name the
			// same length up to 9999 rows, so sorting the names alphabetically keeps list order.
			viewList.name = string.Format( "ListNo{0}", 10000 + i );
			
			// 出現物情報を設定
			SetPrizeListIn( viewList, record );
			
			i++;
		}
	}
	
	protected virtual void SetPrizeListIn(GameObject viewList, GachaBoxPrize record )
	{
		// 出現物情報を設定
		GachaBoxPrizeListIn gachaBoxPrizeList = viewList.GetComponent<GachaBoxPrizeListIn>();
		gachaBoxPrizeList.gachaBoxPrize = record;
		gachaBoxPrizeList.Draw();
	}
	
}
