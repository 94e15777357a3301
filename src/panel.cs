using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A panel is one draggable tile with its icon, caption bubble and touch area; controller02 owns
/// placement and calls Init, Move and SetBoard.
/// </summary>
public class panel : MonoBehaviour
{

	// ---
	// インスペクタ上から操作するもの
	// ---

	// ゲーム盤面にすでに設置されているパネルを表示する系
	public RectTransform rectT;	// transform (image部分)
	public RectTransform rectTfuki;	// transform ('枠と吹き出し'部分)
	public RectTransform rectTIcon;	// transform ('アイコン'部分)
	public RectTransform rectTTouch; // transform ('タッチ判定'部分)
	public Image	imgBase;	// image (パネルの下地 (背景) )
	public Image	imgIcon;	// image ('アイコン'部分)
	public Image	imgFuki;	// image ('枠と吹き出し'部分)
	public Text		txtFuki;	// text ('吹き出し'部分に表示される文字)


	// ゲーム盤面にまだ設置されていないゲーム盤面へ出すための各種パネルを表示する系
	private controller02	ctrl;	// コントローラ
	public	AndroidInfo.ScreenInfo	scrInfo;	// スクリーン情報
	public	Vector2		targetPos;	// 目標位置 (移動先)
	public	int			iconNo1;	// どんなパネルか? 
	public	int			iconNo2;	// どんなパネルか? 
	public	bool		isDustShoot;// 画面脇へ放出されるフラグ
	public	bool		isRoadIcon;	// 道路アイコンかどうか
	public	bool		isSetting;	// ゲーム盤面へきれいにセットされたか
	public	int			setNoX;		// セットされた位置 x
	public	int			setNoY;		// セットされた位置 y
	public	int			rotateNum;	// 回転数; 道、T字路で使用


	// ---
	// プログラム上から操作するもの
	// ---
	private	bool	isTouching;	// 触れられているか
	private Vector2	dustV;		// 画面脇へ放出される方向


	private Vector2	fukiBasePos;	// 枠と吹き出し'部分の座標(相対的)
	private	float	sbX;	// パネルが移動する先の x 位置
	private	float	sbY;	// パネルが移動する先の y 位置

	public void Init( controller02 _ctrl, AndroidInfo.ScreenInfo _scrInfo )
	{
		ctrl		= _ctrl;
		scrInfo		= _scrInfo;
		// The bubble bobs around this recorded base position in Move, so it must be captured
		// before Move first runs.
		fukiBasePos = rectTfuki.anchoredPosition;	// '枠と吹き出し'の座標はあとで動かす。初期位置記録せなえかんので。
		rotateNum	= 0;
		isRoadIcon	= false;
		isTouching	= false;
		isSetting	= false;
		isDustShoot	= false;
	}


		// 座標設定
	public void setPos( Vector2 v )
	{
		rectT.anchoredPosition = v;
	}


		// 目標地点(移動先)設定
	public void setTargetPos( Vector2 v )
	{
		targetPos = v;
	}


		// 見た目(アイコン)の作成
	public void setIcon( controller02.getTargetSpriteRet ret )
	{
		// アイコンの画像変更
		imgIcon.sprite = ret.sp;

		// アイコンのサイズ変更 (＃元画像と同じサイズで作る)
		rectTIcon.sizeDelta = new Vector2( ret.sp.rect.width, ret.sp.rect.height );
		
		// バックデータ登録
		iconNo1 = ret.no1;
		iconNo2 = ret.no2;

		// 吹き出し文字(ドラッグ時の文字)の登録
		txtFuki.text = ret.txt;

		// 道路アイコンならフラグを立てる
		isRoadIcon = ret.isRoadIcon;
	}


	// アイコン回転
	public void rotateIcon()
	{
		// Each call turns the icon 90 degrees clockwise on screen, and rotateNum counts the same
		// quarter turns.
		rectTIcon.rotation = Quaternion.Euler( 0f, 0f, rectTIcon.rotation.eulerAngles.z-90 );
		rotateNum++;
		// rotateNum stays in 0 to 3, so four calls bring the icon back to 0 degrees and the count
		// back to 0.
		if ( rotateNum > 3 ) { rotateNum = 0; }
	}


		// タップ開始
	public bool touchStart()
	{
		// 移動中はだめ
		if ( isTouching ) { return false; }

		// A second touchStart while this is true returns false, so only one touch at a time owns
		// the panel.
		isTouching = true;

		// 触れているあいだは下地を非表示 (パネルが切り替わった結果) なのに触れ続けてしまう状況への対処
		imgBase.enabled = false;

		// 枠と吹き出し枠を非表示
		imgFuki.gameObject.SetActive( false );

		// 触れているあいだはアイコンを半透明に (誤った場所に置く事案多発対策)
		imgIcon.color = new Color( imgIcon.color.r, imgIcon.color.g, imgIcon.color.b, 0.7f );

		// True means this call began the touch; false means a touch was already running.
		return true;
	}

		// タップ終了
	public bool touchEnd()
	{
		// 移動中はだめ
		if ( isTouching )
		{
			// 触れているあいだは下地を非表示 (パネルが切り替わった結果) なのに触れ続けてしまう状況への対処
			if ( !isSetting ) { imgBase.enabled = true; }

			// 枠と吹き出し枠を表示
			if (!isSetting ) { imgFuki.gameObject.SetActive( true ); }

			// アイコンの透明化を削除
			imgIcon.color = new Color( imgIcon.color.r, imgIcon.color.g, imgIcon.color.b, 1.0f );

			isTouching = false;
			// The return value is inverted from touchStart: false means a running touch was ended,
			// true means nothing was touching.
			return false;
		}
		return true;
	}


	// pointerDown + pointer開始
	public void Touch( PointerEventData e )
	{
		// 流されている最中は移動操作はさせない
		if ( isDustShoot ) { return; }

		// 移動の計算と万一置けなかった時の対処の理由から担当の関数に移動させる
		ctrl.Touch( this );
	}
	// drag
	public void Drag( PointerEventData e )
	{
		// 流されている最中は移動操作はさせない
		if ( isDustShoot ) { return; }

		// 移動の計算と万一置けなかった時の対処の理由から担当の関数に移動させる
		ctrl.Drag( e );
	}
	// pointOver + pointUp
	public void Over( PointerEventData e )
	{
		// 流されている最中は移動操作はさせない
		if ( isDustShoot ) { return; }

		// 移動の計算と万一置けなかった時の対処の理由から担当の関数に移動させる
		ctrl.Over();
	}

	public void Move()
	{

			// 触れているあいだは移動しない
		if ( isTouching ) { return; }

		// Lerp with a factor of deltaTime*3 covers a share of the remaining gap each frame, so the
		// panel eases in and slows down near the target.
		rectT.anchoredPosition = Vector2.Lerp( rectT.anchoredPosition, targetPos, Time.deltaTime*3 );

			//枠と吹き出し'部分をふわふわさせる
		rectTfuki.anchoredPosition = fukiBasePos + Vector2.up * Mathf.Sin( Time.time * 3 ) * 10f;
	}

		//ボード上へセットされた時の位置調整
	public void SetBoard( int x, int y )
	{

		if ( isRoadIcon )
		{
			// Cells are 160 units wide and the added 80 is half a cell, so x=2 gives start+400,
			// the centre of the third cell.
			sbX = ctrl._panelSetStR.x + controller02._panelSetSize*x + controller02._panelSetSize/2;
			sbY = ctrl._panelSetStR.y + controller02._panelSetSize*y + controller02._panelSetSize/2;
			rectTTouch.sizeDelta = new Vector2( 128, 128 );
		}
		else
		{
			sbX = ctrl._panelSetSt.x + controller02._panelSetSize*x + controller02._panelSetSize/2;
			sbY = ctrl._panelSetSt.y + controller02._panelSetSize*y + controller02._panelSetSize/2;
			rectTIcon.transform.localScale = new Vector3( 0.8f, 0.8f, 1f );
			rectTTouch.sizeDelta = new Vector2( 128, 128 );
		}

		// Half the panel width turns the cell centre into this rect's anchored position.
		setTargetPos( new Vector2( sbX-controller02._panelWH/2, sbY-controller02._panelWH/2 ) );

			// 触れているあいだは下地を非表示 (パネルが切り替わった結果) なのに触れ続けてしまう状況への対処
		imgBase.enabled = false;

		// 枠と吹き出し枠を非表示
		imgFuki.gameObject.SetActive( false );

		setNoX = x;
		setNoY = y;

		// Once this is set, touchEnd leaves the base and bubble hidden for a panel that sits on
		// the board.
		isSetting = true;
	}


	// 画面の外へ排出する
	public void DustShoot( Vector2 v )
	{
		// アイコンの透明化を削除
		imgIcon.color = new Color( imgIcon.color.r, imgIcon.color.g, imgIcon.color.b, 1.0f );

		dustV = v;	// 動かす方向
		isDustShoot = true;
	}



	// Update
	void Update()
	{
		if ( isDustShoot )
		{
			rectT.anchoredPosition += dustV*controller02._panelWH * Time.deltaTime;

			// Removal tests only x, so dustV needs a nonzero x; a purely vertical push never
			// leaves by this test and the panel is never destroyed.
			if (( dustV.x >= 0 && rectT.anchoredPosition.x >= scrInfo.cnvW )
				|| ( dustV.x < 0 && rectT.anchoredPosition.x <= -controller02._panelWH ))
			{
				Destroy(this.gameObject);	// 画面脇へ排出され終わったので自分を削除する
			}
		}
	}
}
