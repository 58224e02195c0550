using UnityEngine;

/// <summary>
/// The map's shop: a side spends its gold on bonus items (one of each kind at a time) that the map
/// events and the mini-games use up. Shown interactive to the buyer, and as a mirror to the other
/// player online; an online client's purchase is made by the host (AskServerToBuy).
/// </summary>
public class ShopPopup : MonoBehaviour
{
	public static int[]			ITEM_PRICE_ARRAY	= { 3, 4, 5 };	// by ShopItemList
	public const float			BLINK_TIME			= 2.0f;
	public const float			BLINK_STEP			= 0.2f;
	public const float			ITEM_SPACE			= 60.0f;

	public UIButton				ItemBtnPrefab;
	public UIButton				m_CloseBtn;
	public SpriteText			m_MoneyLabel;
	public GameObject			m_ItemList;
	[System.NonSerialized]
	public MapSpec				m_MapSpec;

	private UIButton[]			m_ItemBtnArray;
	private ARMY_SIDE			m_Side;
	private bool				m_bIsShown;
	private bool				m_bIsInteractive;
	private int					m_nBlinkItem		= -1;
	private float				m_fBlinkEnd;

	void Start()
	{
		Init();
		if( !m_bIsShown )
		{
			gameObject.SetActiveRecursively( false );
		}
	}

	void Update()
	{
		if( m_nBlinkItem != -1 )
		{
			bool bEnd		= Time.time >= m_fBlinkEnd;
			bool bOn		= bEnd || ( (int)( Time.time / BLINK_STEP ) % 2 == 0 );
			m_ItemBtnArray[ m_nBlinkItem ].SetControlState( bOn ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.OVER );
			if( bEnd )
			{
				m_nBlinkItem = -1;
				UpdateItems( GetStockMask( m_Side ) );
			}
		}
	}

	private void Init()
	{
		if( m_ItemBtnArray != null )
		{
			return;
		}
		m_ItemBtnArray		= new UIButton[ ITEM_PRICE_ARRAY.Length ];
		for( int i=0; i<m_ItemBtnArray.Length; ++i )
		{
			UIButton btn	= Instantiate( ItemBtnPrefab ) as UIButton;
			btn.name		= ( (ShopItemList)i ).ToString();
			btn.transform.parent = m_ItemList.transform;
			btn.transform.localPosition = new Vector3( 0.0f, -i * ITEM_SPACE, 0.0f );
			Tools.SetBtnDelegate( btn, new EZValueChangedDelegate( OnItemPress ), i );
			m_ItemBtnArray[ i ] = btn;
		}
		Tools.SetBtnDelegate( m_CloseBtn, new EZValueChangedDelegate( OnClosePress ), null );
	}

	/// <summary>
	/// nStockMask: bit i set when item i can still be bought; -1 works it out from the map. bSend
	/// shows the same shop to the other player.
	/// </summary>
	public void ShowHide( bool bShow, bool bIsInteractive, bool bSend, int nStockMask, ARMY_SIDE As )
	{
		Init();
		m_bIsShown			= bShow;
		m_bIsInteractive	= bIsInteractive;
		m_Side				= As;
		gameObject.SetActiveRecursively( bShow );
		if( bShow )
		{
			UpdateItems( ( nStockMask == -1 ) ? GetStockMask( As ) : nStockMask );
		}
		if( bSend )
		{
			m_MapSpec.m_NetInterface.ShowHideShop( bShow, As );
		}
	}

	private void UpdateItems( int nStockMask )
	{
		MapInfo info		= GameSingleton.Instance.GetMapInfo();
		LangManager.GetInstance().SetText( m_MoneyLabel, info.MoneyArray[ (int)m_Side ].ToString() + "x" );
		for( int i=0; i<m_ItemBtnArray.Length; ++i )
		{
			bool bEnable	= m_bIsInteractive && ( nStockMask & ( 1 << i ) ) != 0;
			m_ItemBtnArray[ i ].SetControlState( bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED );
		}
	}

	// Bit i set: the side holds no item i, so it may buy one.
	public static int GetStockMask( ARMY_SIDE As )
	{
		int nMask			= 0;
		for( int i=0; i<ITEM_PRICE_ARRAY.Length; ++i )
		{
			if( GameSingleton.Instance.GetBonusCount( As, (ShopItemList)i ) == 0 )
			{
				nMask		|= 1 << i;
			}
		}
		return nMask;
	}

	private void OnItemPress( IUIObject obj )
	{
		ShopItemList Si		= (ShopItemList)(int)obj.Data;
		if( !m_bIsInteractive )
		{
			return;
		}
		if( m_MapSpec.m_NetBehavior == NetworkBehavior.Client )
		{
			m_MapSpec.m_NetInterface.AskServerToBuy( Si );
		}
		else
		{
			BuyItem( Si );
		}
	}

	private void OnClosePress( IUIObject obj )
	{
		ShowHide( false, m_bIsInteractive, true, -1, m_Side );
	}

	/// <summary>
	/// The side pays the item's price and gets it, if it has none and enough gold; short of gold, the
	/// item's help is shown instead.
	/// </summary>
	public void BuyItem( ShopItemList Si )
	{
		MapInfo info		= GameSingleton.Instance.GetMapInfo();
		int nPrice			= ITEM_PRICE_ARRAY[ (int)Si ];
		if( ( GetStockMask( m_Side ) & ( 1 << (int)Si ) ) == 0 )
		{
			return;
		}
		if( info.MoneyArray[ (int)m_Side ] < nPrice )
		{
			m_MapSpec.ShowItemHelp( Si );
			m_MapSpec.m_NetInterface.ShowItemHelp( Si );
			return;
		}
		Debug.Log( "Shop : " + m_Side + " buys " + Si );
		info.MoneyArray[ (int)m_Side ] -= nPrice;
		info.BonusArray[ (int)m_Side * 3 + (int)Si ]++;
		m_MapSpec.AddBonusInfo( (int)m_Side, Si );
		m_MapSpec.m_NetInterface.AddBonusInfo( (int)m_Side, Si );
		m_MapSpec.UpdateGold();
		SetItemBlinking( Si );
		m_MapSpec.m_NetInterface.SetItemBlinking( Si );
		UpdateItems( GetStockMask( m_Side ) );
		if( m_MapSpec.IsControllerClient( (int)m_Side ) )
		{
			m_MapSpec.AskServerAboutMyMoney();
		}
	}

	public void SetItemBlinking( ShopItemList Si )
	{
		Init();
		m_nBlinkItem		= (int)Si;
		m_fBlinkEnd			= Time.time + BLINK_TIME;
	}

	public void SetScrollPosition( float fScrollValue )
	{
		Vector3 vPos		= m_ItemList.transform.localPosition;
		vPos.y				= fScrollValue;
		m_ItemList.transform.localPosition = vPos;
	}
}
