using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class controller02 : MonoBehaviour
{
    public const float _panelWH = 212;
    public const float _panelSetSize = 160;

    //Camera
    public Camera cam;

    //Canvas
    public Canvas cnv;

    //Sound
    public mainSound csMainSound;
    public AudioSource asBgm;

    //Menu
    public Canvas cnvMenu;

    //Panel
    public GameObject prehabPanel;
    public Sprite[] PanelsHouse1, PanelsHouse2, PanelsHouse3, PanelsHouse4;
    public Sprite[] PanelsBuild1, PanelsBuild2, PanelsBuild3, PanelsEtc,
    PanelsShop, PanelsTower, PanelsTree, PanelsRoad;

    //rectTransform
    public RectTransform rectTBase, rectTWaku, rectTBtnSetting, 
    rectTBtnPlay1, rectTBtnPlay2, rectTBtnPlay3, rectTEyeMark, rectTBtnSetting2;
    public Image imgAllClear;
    public Sprite[] spAllClearJ, spAllClearE;

    //sprite
    public Sprite[] spEyeMark;

    //Image
    public Image ImgEyeMark;
    public Image play1Sp, play2Sp, play3Sp;

    //Particle
    public GameObject particle_buttunMake;

    //その他
    AndroidInfo.ScreenInfo scrInfo;
    List<panel> myPanel;
    List<panel> myPanelSet;
    float upToHeigth;
    bool isAllClear;
    Color btnCol;
    bool isBtnMake, isUpdate;
    Color btnCol2;
    bool isBtnMake2, isBtnKaitai;
    public Vector2 _panelSetSt = new Vector2(596, 0);
    public Vector2 _panelSetStR = new Vector2(676, 80);

    // Use this for initialization
    void Start()
    {
        scrInfo = AndroidInfo.makeScreenInfo(cam, cnv, csMainSound);
        if (AndroidInfo.getBgm() == 0)
        {
            asBgm.Play();
        }
        myPanel = new List<panel>();
        myPanelSet = new List<panel>();

        //1280に満たない場合は隙間を空ける
        upToHeigth = (scrInfo.cnvH-1280) / 2;
        Debug.Log("upToHeigth="+upToHeigth+" margin("+(scrInfo.cnvH-1280)+")");
        //ずらす
        setUpToHeigth(rectTBase);
        setUpToHeigth(rectTWaku);
        setUpToHeigth(rectTBtnSetting);
        setUpToHeigth(rectTBtnPlay1);
        setUpToHeigth(rectTBtnPlay2);
        setUpToHeigth(rectTBtnPlay3);
        setUpToHeigth(rectTBtnSetting2);
        _panelSetSt.y += upToHeigth;
        _panelSetStR.y += upToHeigth;

        //メニュー画面をけす
        cnvMenu.gameObject.SetActive(false);
        //目線マーク
        rectTEyeMark.gameObject.SetActive(false);
        //ゲームスタートボタン
        rectTBtnPlay1.gameObject.SetActive(false);
        rectTBtnPlay2.gameObject.SetActive(false);
        rectTBtnPlay3.gameObject.SetActive(false);
        isBtnMake = false;
        isUpdate = false;
        isBtnMake2 = false;
        isBtnKaitai = false;
        //ボタン押した
        isAllClear = false;

        int[,] rData, rData2, oData;
        AndroidInfo.makeArgsData(out rData, out rData2, out oData,
            PlayerPrefs.GetString("RDATA", string.Empty), PlayerPrefs.GetString("ODATA", string.Empty));
        //レイアウト
        for (int i = 0; i < 7; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                if(rData[i,j] == -1)
                {
                    continue;
                }
                makePanel2R(i,j,rData[i,j],rData2[i,j]);
            }
        }
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                if (oData[i, j] == -1)
                {
                    continue;
                }
                makePanel2O(i, j, oData[i, j]);
                isBtnKaitai = true;
            }
        }

        StartCoroutine("mkPnl");
    }
    void setUpToHeigth(RectTransform r)
    {
        r.anchoredPosition = new Vector2(r.anchoredPosition.x, r.anchoredPosition.y + upToHeigth);
    }
    IEnumerator mkPnl()
    {
        makePanel();
        yield return new WaitForSeconds(0.3f);
        makePanel();
        yield return new WaitForSeconds(0.3f);
        makePanel();
        yield return new WaitForSeconds(0.3f);
        makePanel();
        yield return new WaitForSeconds(0.3f);
        makePanel();
        yield return new WaitForSeconds(0.3f);
        makePanel();

        isUpdate = true;
    }
    public void makePanel()
    {
        GameObject g = (GameObject)Instantiate(prehabPanel, Vector3.zero, Quaternion.identity);
        g.transform.SetParent(cnv.transform, false);
        panel p = g.GetComponent<panel>();
        p.Init(this, scrInfo);

        p.setPos(new Vector2(240, scrInfo.cnvH + 10));
        p.setTargetPos(new Vector2(240, upToHeigth + myPanel.Count * _panelWH));
        p.setIcon(getTargetSprite());
        if (p.isRoadIcon)
        {
            for (int i = 0, n = Random.Range(0, 4); i < n; i++)
            {
                p.rotateIcon();
            }
        }
        myPanel.Add(p);
    }
    public void makePanel2R(int i,int j,int r, int rd)
    {
        GameObject g = (GameObject)Instantiate(prehabPanel, Vector3.zero, Quaternion.identity);
        g.transform.SetParent(cnv.transform, false);
        panel p = g.GetComponent<panel>();
        p.Init(this, scrInfo);

        p.setIcon(getTargetSprite2(0, r, 0));
        p.SetBoard(i, j);

        p.setPos(p.targetPos);
        for (int _i = 0; _i < rd; _i++)
        {
            p.rotateIcon();
        }
        myPanelSet.Add(p);
    }
    public void makePanel2O(int i, int j, int o)
    {
        GameObject g = (GameObject)Instantiate(prehabPanel, Vector3.zero, Quaternion.identity);
        g.transform.SetParent(cnv.transform, false);
        panel p = g.GetComponent<panel>();
        p.Init(this, scrInfo);

        p.setIcon(getTargetSprite2(o / 1000, o % 1000, 0));
        p.SetBoard(i, j);

        p.setPos(p.targetPos);
        myPanelSet.Add(p);
    }
    public class getTargetSpriteRet
    {
        public Sprite sp;
        public int no1, no2;
        public string txt;
        public bool isRoadIcon;
    }
    getTargetSpriteRet getTargetSprite()
    {
        getTargetSpriteRet rtn = new getTargetSpriteRet();
        int roadCnt = 0;
        for (int i = 0; i < myPanel.Count; i++)
        {
            if (myPanel[i].iconNo1 == 0)
            {
                roadCnt++;
            }
        }
        if (roadCnt < 2)
        {
            rtn.no1 = 0;
            rtn.no2 = Random.Range(0, PanelsRoad.Length);
            rtn.sp = PanelsRoad[rtn.no2];
            rtn.txt = makeIconText(rtn.no1, rtn.no2);
            rtn.isRoadIcon = true;
        }
        else
        {
            rtn.no1 = Random.Range(1, 12);
            Sprite[] sps = getNoToSprites(rtn.no1);
            rtn.no2 = Random.Range(0, sps.Length);
            rtn.sp = sps[rtn.no2];
            rtn.txt = makeIconText(rtn.no1, rtn.no2);
            rtn.isRoadIcon = false;
        }
        return rtn;
    }
    getTargetSpriteRet getTargetSprite2(int n1,int n2,int add)
    {
        getTargetSpriteRet rtn = new getTargetSpriteRet();
        Sprite[] sps = getNoToSprites(n1);
        n2 += add;
        if (n2 >= sps.Length)
        {
            n2 = 0;
        }
        rtn.no1 = n1;
        rtn.no2 = n2;
        rtn.sp = sps[n2];
        rtn.txt = makeIconText(n1, n2);
        rtn.isRoadIcon = (n1 == 0) ? true : false;
        return rtn;
    }
    string makeIconText(int n1,int n2)
    {
        switch (n1)
        {
            case 0:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "みち 01" : "Road 01";
                    case 1: return (scrInfo.isJp) ? "みち 02" : "Road 02";
                    case 2: return (scrInfo.isJp) ? "みち 03" : "Road 03";
                    case 3: return (scrInfo.isJp) ? "みち 04" : "Road 04";
                }
                break;
            case 1:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "いえ 01" : "House 01";
                    case 1: return (scrInfo.isJp) ? "いえ 02" : "House 02";
                    case 2: return (scrInfo.isJp) ? "いえ 03" : "House 03";
                    case 3: return (scrInfo.isJp) ? "いえ 04" : "House 04";
                    case 4: return (scrInfo.isJp) ? "いえ 05" : "House 05";
                    case 5: return (scrInfo.isJp) ? "いえ 06" : "House 06";
                }
                break;
            case 2:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "しかく\nいえ 01" : "Square\nHouse 01";
                    case 1: return (scrInfo.isJp) ? "しかく\nいえ 02" : "Square\nHouse 02";
                    case 2: return (scrInfo.isJp) ? "しかく\nいえ 03" : "Square\nHouse 03";
                    case 3: return (scrInfo.isJp) ? "しかく\nいえ 04" : "Square\nHouse 04";
                    case 4: return (scrInfo.isJp) ? "しかく\nいえ 05" : "Square\nHouse 05";
                    case 5: return (scrInfo.isJp) ? "しかく\nいえ 06" : "Square\nHouse 06";
                }
                break;
            case 3:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "みんか 01" : "Old House 01";
                    case 1: return (scrInfo.isJp) ? "みんか 02" : "Old House 02";
                    case 2: return (scrInfo.isJp) ? "みんか 03" : "Old House 03";
                }
                break;

            case 4:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "アパート 01" : "Apartment 01";
                    case 1: return (scrInfo.isJp) ? "アパート 02" : "Apartment 02";
                    case 2: return (scrInfo.isJp) ? "アパート 03" : "Apartment 03";
                }
                break;
            case 5:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "マンション 01" : "ApartmentB 01";
                    case 1: return (scrInfo.isJp) ? "マンション 02" : "ApartmentB 02";
                    case 2: return (scrInfo.isJp) ? "マンション 03" : "ApartmentB 03";
                }
                break;
            case 6:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "ビル 01" : "Building 01";
                    case 1: return (scrInfo.isJp) ? "ビル 02" : "Building 02";
                    case 2: return (scrInfo.isJp) ? "ビル 03" : "Building 03";
                }
                break;
            case 7:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "こうそう\nビル 01" : "Skyscraper 01";
                    case 1: return (scrInfo.isJp) ? "こうそう\nビル 02" : "Skyscraper 02";
                    case 2: return (scrInfo.isJp) ? "こうそう\nビル 03" : "Skyscraper 03";
                }
                break;
            case 8:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "ピラミッド" : "Pyramid";
                    case 1: return (scrInfo.isJp) ? "おか" : "Hill";
                    case 2: return (scrInfo.isJp) ? "いけ" : "Pond";
                    case 3: return (scrInfo.isJp) ? "きょうかい" : "Church";
                    case 4: return (scrInfo.isJp) ? "ガスタンク" : "Gas tank";
                    case 5: return (scrInfo.isJp) ? "モアイ" : "Moai";
                    case 6: return (scrInfo.isJp) ? "かんらんしゃ" : "Ferris wheel";
                    case 7: return (scrInfo.isJp) ? "ふうしゃ" : "Windmill";
                    case 8: return (scrInfo.isJp) ? "ふんすい" : "Fountain";
                }
                break;
            case 9:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "びょういん" : "Hospital";
                    case 1: return (scrInfo.isJp) ? "けいさつ" : "Police";
                    case 2: return (scrInfo.isJp) ? "コンビニ" : "Convenience\nstore";
                    case 3: return (scrInfo.isJp) ? "がっこう" : "School";
                    case 4: return (scrInfo.isJp) ? "おもちゃや" : "Toy store";
                    case 5: return (scrInfo.isJp) ? "ゆうびんきょく" : "Post office";
                }
                break;
            case 10:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "とう 01" : "Tower 01";
                    case 1: return (scrInfo.isJp) ? "とう 02" : "Tower 02";
                    case 2: return (scrInfo.isJp) ? "とう 03" : "Tower 03";
                }
                break;
            case 11:
                switch (n2)
                {
                    case 0: return (scrInfo.isJp) ? "もり 01" : "Forest 01";
                    case 1: return (scrInfo.isJp) ? "もり 02" : "Forest 02";
                    case 2: return (scrInfo.isJp) ? "くりすますツリー" : "Christmas tree";
                }
                break;
            default: break;
        }
        return "---";
    }
    Sprite[] getNoToSprites(int n1)
    {
        switch (n1)
        {
            case 1: return PanelsHouse1;
            case 2: return PanelsHouse2;
            case 3: return PanelsHouse3;
            case 4: return PanelsHouse4;
            case 5: return PanelsBuild1;
            case 6: return PanelsBuild2;
            case 7: return PanelsBuild3;
            case 8: return PanelsEtc;
            case 9: return PanelsShop;
            case 10: return PanelsTower;
            case 11: return PanelsTree;
            default: return PanelsRoad;
        }
    }
    public void setting()
    {
        //メニュー画面をだす
        csMainSound.PlaySoundSE(1);
        cnvMenu.gameObject.SetActive(true);
    }
    public void menu_btn01_back()
    {
        //メニュー画面Back
        csMainSound.PlaySoundSE(2);
        isAllClear = false;
        imgAllClear.sprite = (scrInfo.isJp) ? spAllClearJ[0] : spAllClearE[0];
        cnvMenu.gameObject.SetActive(false);
    }
    public void menu_btn02_allclear()
    {
        //All Clear
        if (!isAllClear)
        {
            csMainSound.PlaySoundSE(3);
            imgAllClear.sprite = (scrInfo.isJp) ? spAllClearJ[1] : spAllClearE[1];
            isAllClear = true;
        }
        else
        {
            csMainSound.PlaySoundSE(4);
            imgAllClear.sprite = (scrInfo.isJp) ? spAllClearJ[0] : spAllClearE[0];
            isAllClear = false;
            for (int i = 0; i < myPanelSet.Count; i++)
            {
                Destroy(myPanelSet[i].gameObject);
            }
            myPanelSet.Clear();
        }
    }
    public void menu_btn03_backtitle()
    {
        //タイトルに戻る
        csMainSound.PlaySoundSE(0);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("scene00Title", 0.5f);
    }
    public void playGame1()
    {
        csMainSound.PlaySoundSE(0);
        setPlayerPrefs(1);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("scene01", 0.5f);
    }
    public void playGame2Kaitai()
    {
        csMainSound.PlaySoundSE(0);
        setPlayerPrefs(1);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("scene03", 0.5f);
    }
    public void playGame3Chaser()
    {
        csMainSound.PlaySoundSE(0);
        setPlayerPrefs(1);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("scene04", 0.5f);
    }
    public void setPlayerPrefs(int t)
    {
        //タイプ保存
        int[] sendDataR = new int[8 * 8];
        int[] sendDataR2 = new int[7*7];
        for (int i = 0; i < 8*8; i++)
        {
            sendDataR[i] = -1;
        }
        for (int i = 0; i < 7*7; i++)
        {
            sendDataR2[i] = -1;
        }
        for (int i = 0; i < myPanelSet.Count; i++)
        {
            if (myPanelSet[i].isRoadIcon)
            {
                int _n = myPanelSet[i].setNoY * 7 + myPanelSet[i].setNoX;
                sendDataR2[_n] = myPanelSet[i].iconNo2 * 1000 + myPanelSet[i].rotateNum;
            }
            else
            {
                int _n = myPanelSet[i].setNoY * 8 + myPanelSet[i].setNoX;
                sendDataR[_n] = myPanelSet[i].iconNo1 * 1000 + myPanelSet[i].iconNo2;
            }
        }
        string s1 = string.Empty;
        string s2 = string.Empty;
        for (int i = 0; i < sendDataR2.Length; i++)
        {
            s1 += sendDataR2[i]+",";
        }
        for (int i = 0; i < sendDataR.Length; i++)
        {
            s2 += sendDataR[i]+",";
        }

        PlayerPrefs.SetInt("TYPE", t);
        PlayerPrefs.SetString("RDATA", s1);
        PlayerPrefs.SetString("ODATA", s2);
    }

    void Update()
    {
        if ((Application.platform == RuntimePlatform.Android) &&
            (Input.GetKeyDown(KeyCode.Home) || Input.GetKeyDown(KeyCode.Escape)))
        {
            menu_btn03_backtitle();
            return;
        }

        //たんさく
        for (int i = myPanel.Count - 1; i >= 0; i--)
        {
            myPanel[i].Move();
            //消えたら消す
            if (myPanel[i].isSetting || myPanel[i].isDustShoot)
            {
                myPanel.RemoveAt(i);
            }
        }
        for (int i = myPanelSet.Count - 1; i >= 0; i--)
        {
            myPanelSet[i].Move();
            //消えたら消す
            if (myPanelSet[i].isDustShoot)
            {
                myPanelSet.RemoveAt(i);
            }
        }
        //並び替え
        if (isSort)
        {
            isSort = false;
            for (int i = 0; i < myPanelSet.Count; i++)
            {
                if (myPanelSet[i].isRoadIcon)
                {
                    myPanelSet[i].rectT.transform.SetAsLastSibling();
                }
            }
            for (int i = 0; i < myPanelSet.Count; i++)
            {
                if (!myPanelSet[i].isRoadIcon)
                {
                    myPanelSet[i].rectT.transform.SetAsLastSibling();
                }
            }
            rectTEyeMark.transform.SetAsLastSibling();
        }
        //補充
        if (isUpdate && myPanel.Count < 6)
        {
            makePanel();
            for (int i = 0; i < myPanel.Count; i++)
            {
                myPanel[i].setTargetPos(new Vector2(240, upToHeigth + i * _panelWH));
            }
        }
        //画面のボタン作成
        if (!isBtnMake && myPanelSet.Count >= 1)
        {
            //ゲーム開始ボタン表示
            isBtnMake = true;
            btnCol = new Color(1, 1, 1, 0f);
            play1Sp.color = btnCol;
            play3Sp.color = btnCol;
            rectTBtnPlay1.gameObject.SetActive(true);
            rectTBtnPlay3.gameObject.SetActive(true);
            Vector3 wP = cam.ViewportToWorldPoint(
                new Vector3(rectTBtnPlay1.anchoredPosition.x / scrInfo.cnvW,
                (rectTBtnPlay1.anchoredPosition.y + rectTBtnPlay1.sizeDelta.y/2) / scrInfo.cnvH,
                0));
            wP.z = 0;
            Instantiate(particle_buttunMake, wP, Quaternion.identity);
            wP = cam.ViewportToWorldPoint(
                new Vector3(rectTBtnPlay3.anchoredPosition.x / scrInfo.cnvW,
                (rectTBtnPlay3.anchoredPosition.y + rectTBtnPlay3.sizeDelta.y/2) / scrInfo.cnvH,
                0));
            wP.z = 0;
            Instantiate(particle_buttunMake, wP, Quaternion.identity);

            StartCoroutine("btnMake");
        }
        if (!isBtnMake2 && isBtnKaitai)
        {
            isBtnMake2 = true;
            btnCol2 = new Color(1, 1, 1, 0f);
            play2Sp.color = btnCol2;
            rectTBtnPlay2.gameObject.SetActive(true);
            Vector3 wP = cam.ViewportToWorldPoint(
                new Vector3(rectTBtnPlay2.anchoredPosition.x / scrInfo.cnvW,
                (rectTBtnPlay2.anchoredPosition.y + rectTBtnPlay2.sizeDelta.y/2) / scrInfo.cnvH,
                0));
            wP.z = 0;
            Instantiate(particle_buttunMake, wP, Quaternion.identity);

            StartCoroutine("btnMake2");
        }
    }
    IEnumerator btnMake()
    {
        yield return new WaitForSeconds(0.3f);
        btnCol.a = 0.2f;
        play1Sp.color = btnCol;
        play3Sp.color = btnCol;
        csMainSound.PlaySoundSE(9);
        yield return new WaitForSeconds(0.3f);
        btnCol.a = 0.3f;
        play1Sp.color = btnCol;
        play3Sp.color = btnCol;
        yield return new WaitForSeconds(0.3f);
        btnCol.a = 0.4f;
        play1Sp.color = btnCol;
        play3Sp.color = btnCol;
        yield return new WaitForSeconds(0.3f);
        btnCol.a = 0.5f;
        play1Sp.color = btnCol;
        play3Sp.color = btnCol;
        yield return new WaitForSeconds(0.3f);
        btnCol.a = 0.6f;
        play1Sp.color = btnCol;
        play3Sp.color = btnCol;
        yield return new WaitForSeconds(0.3f);
        btnCol.a = 0.7f;
        play1Sp.color = btnCol;
        play3Sp.color = btnCol;
        yield return new WaitForSeconds(0.3f);
        btnCol.a = 0.8f;
        play1Sp.color = btnCol;
        play3Sp.color = btnCol;
        yield return new WaitForSeconds(0.3f);
        btnCol.a = 0.9f;
        play1Sp.color = btnCol;
        play3Sp.color = btnCol;
        yield return new WaitForSeconds(0.3f);
        btnCol.a = 1.0f;
        play1Sp.color = btnCol;
        play3Sp.color = btnCol;
    }
    IEnumerator btnMake2()
    {
        yield return new WaitForSeconds(0.3f);
        btnCol2.a = 0.2f;
        play2Sp.color = btnCol2;
        csMainSound.PlaySoundSE(9);
        yield return new WaitForSeconds(0.3f);
        btnCol2.a = 0.3f;
        play2Sp.color = btnCol2;
        yield return new WaitForSeconds(0.3f);
        btnCol2.a = 0.4f;
        play2Sp.color = btnCol2;
        yield return new WaitForSeconds(0.3f);
        btnCol2.a = 0.5f;
        play2Sp.color = btnCol2;
        yield return new WaitForSeconds(0.3f);
        btnCol2.a = 0.6f;
        play2Sp.color = btnCol2;
        yield return new WaitForSeconds(0.3f);
        btnCol2.a = 0.7f;
        play2Sp.color = btnCol2;
        yield return new WaitForSeconds(0.3f);
        btnCol2.a = 0.8f;
        play2Sp.color = btnCol2;
        yield return new WaitForSeconds(0.3f);
        btnCol2.a = 0.9f;
        play2Sp.color = btnCol2;
        yield return new WaitForSeconds(0.3f);
        btnCol2.a = 1.0f;
        play2Sp.color = btnCol2;
    }
    //ToPanel機能
    panel touchPanel;
    Vector3 touchPos;
    Vector2 dragV2, eymarkV2;
    int tx, ty, tx2, ty2;
    bool isSort;
    public void Touch(panel p)
    {
        //開始時
        if (touchPanel != null) { return; }
        tx2 = ty2 = -1;
        touchPanel = p;
        touchPos = cam.ScreenToViewportPoint(Input.mousePosition);
    }
    public void Drag(PointerEventData ev)
    {
        if (touchPanel == null) { return; }
        if (touchPanel.touchStart())
        {
            csMainSound.PlaySoundSE(7);
        }
        dragV2 = cam.ScreenToViewportPoint(Input.mousePosition) - touchPos;
        dragV2.x *= scrInfo.cnvW;
        dragV2.y *= scrInfo.cnvH;
        touchPanel.rectT.anchoredPosition += dragV2;
        touchPos = cam.ScreenToViewportPoint(Input.mousePosition);
        //盤面上にあると視線上に
        if (touchPanel.isRoadIcon)
        {
            tx = Mathf.FloorToInt(((touchPos.x * scrInfo.cnvW - _panelSetStR.x)) / _panelSetSize);
            ty = Mathf.FloorToInt(((touchPos.y * scrInfo.cnvH - _panelSetStR.y)) / _panelSetSize);
            if (tx == tx2 && ty == ty2) { }
            else
            {
                if (tx >= 0 && tx < 7 && ty >= 0 && ty < 7 &&
                    !isAliveSet(tx, ty, true, touchPanel))
                {
                    if (!rectTEyeMark.gameObject.activeSelf)
                    {
                        ImgEyeMark.sprite = spEyeMark[touchPanel.iconNo2+1];
                        rectTEyeMark.rotation = touchPanel.rectTIcon.rotation;
                        rectTEyeMark.gameObject.SetActive(true);
                    }
                    eymarkV2.x = _panelSetStR.x + tx * _panelSetSize + _panelSetSize/2;
                    eymarkV2.y = _panelSetStR.y + ty * _panelSetSize + _panelSetSize/2;
                    rectTEyeMark.anchoredPosition = eymarkV2;
                    tx2 = tx; ty2 = ty;
                }
                else
                {
                    if (rectTEyeMark.gameObject.activeSelf)
                    {
                        rectTEyeMark.gameObject.SetActive(false);
                    }
                    tx2 = ty2 = -1;
                }
            }
        }
        else
        {
            tx = Mathf.FloorToInt(((touchPos.x * scrInfo.cnvW - _panelSetSt.x)) / _panelSetSize);
            ty = Mathf.FloorToInt(((touchPos.y * scrInfo.cnvH - _panelSetSt.y)) / _panelSetSize);
            if (tx == tx2 && ty == ty2) { }
            else
            {
                if (tx >= 0 && tx < 8 && ty >= 0 && ty < 8 &&
                    !isAliveSet(tx, ty, false, touchPanel))
                {
                    if (!rectTEyeMark.gameObject.activeSelf)
                    {
                        ImgEyeMark.sprite = spEyeMark[0];
                        rectTEyeMark.gameObject.SetActive(true);
                    }
                    eymarkV2.x = _panelSetSt.x + tx * _panelSetSize + _panelSetSize/2;
                    eymarkV2.y = _panelSetSt.y + ty * _panelSetSize + _panelSetSize/2;
                    rectTEyeMark.anchoredPosition = eymarkV2;
                    tx2 = tx; ty2 = ty;
                }
                else
                {
                    if (rectTEyeMark.gameObject.activeSelf)
                    {
                        rectTEyeMark.gameObject.SetActive(false);
                    }
                    tx2 = ty2 = -1;
                }
            }
        }

        //画面端でとる
        if (touchPanel.rectT.anchoredPosition.x <= 0 || touchPanel.rectT.anchoredPosition.x >= scrInfo.cnvW - _panelWH)
        {
            csMainSound.PlaySoundSE(8);
            touchPanel.DustShoot(touchPanel.rectT.anchoredPosition.x <= 0 ? Vector2.right*-1 : Vector2.right);
            touchPanel = null;
            rectTEyeMark.gameObject.SetActive(false);
        }
    }
    public void Over()
    {
        //パネルを盤面に配置できるかチェックしてできなければもとのパネルにもどる
        //できれば次のパネルを生成しパネルの並びかえ
        //盤面の補充確認
        if (touchPanel == null) { return; }
        if (touchPanel.touchEnd())
        {
            //押しただけ
            csMainSound.PlaySoundSE(5);
            if (touchPanel.isRoadIcon)
            {
                touchPanel.rotateIcon();
            }
            else
            {
                touchPanel.setIcon(getTargetSprite2(touchPanel.iconNo1, touchPanel.iconNo2, 1));
            }
        }
        else
        {
            if (touchPanel.isRoadIcon)
            {
                tx = Mathf.FloorToInt(((touchPos.x * scrInfo.cnvW - _panelSetStR.x)) / _panelSetSize);
                ty = Mathf.FloorToInt(((touchPos.y * scrInfo.cnvH - _panelSetStR.y)) / _panelSetSize);
                if (tx >= 0 && tx < 7 && ty >= 0 && ty < 7 &&
                    !isAliveSet(tx, ty, true, touchPanel))
                {
                    csMainSound.PlaySoundSE(6);
                    touchPanel.SetBoard(tx, ty);
                    if (!myPanelSet.Contains(touchPanel)) myPanelSet.Add(touchPanel);
                    isSort = true;
                }
            }
            else
            {
                tx = Mathf.FloorToInt(((touchPos.x * scrInfo.cnvW - _panelSetSt.x)) / _panelSetSize);
                ty = Mathf.FloorToInt(((touchPos.y * scrInfo.cnvH - _panelSetSt.y)) / _panelSetSize);
                if (tx >= 0 && tx < 8 && ty >= 0 && ty < 8 &&
                    !isAliveSet(tx, ty, false, touchPanel))
                {
                    csMainSound.PlaySoundSE(6);
                    touchPanel.SetBoard(tx, ty);
                    if (!myPanelSet.Contains(touchPanel)) myPanelSet.Add(touchPanel);
                    isSort = true;
                    //ゲーム画面のボタン
                    isBtnKaitai = true;
                }
            }
        }
        rectTEyeMark.gameObject.SetActive(false);
        touchPanel = null;
    }
    bool isAliveSet(int x, int y, bool isRoad, panel p)
    {
        for (int i = 0; i < myPanelSet.Count; i++)
        {
            if (p.isSetting && p.setNoX == x && p.setNoY == y)
            { continue; }
            if (myPanelSet[i].isRoadIcon == isRoad && myPanelSet[i].setNoX == x && myPanelSet[i].setNoY == y)
            { return true; }
        }
        return false;
    }
}
