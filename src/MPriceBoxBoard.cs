/*
 * A reward screen: the boxes shuffle, the player taps one, and a random reward picture is revealed
 * before the map scene loads. initOnCreate names each box after its index, disables its button and
 * routes its click to onClickBox. onOpened plays five hops in which one box swaps places with a
 * neighbour, then enables every button. onClickBox picks a reward topic and stores it in
 * PlayerPrefs. It then shrinks the other boxes, opens the tapped one and animates the reward
 * before handing over to _finishNode. The names set in initOnCreate are what tie each box to its
 * open-box sprite after _boxs has been reordered.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPriceBoxBoard : MBoard {
    [Header("宝箱")]
    public Transform[] _boxs;
    [Header("打开的宝箱图片")]
    public Sprite[] _boxOpenPics;
    [Header("文字")]
    public Transform _text;
    [Header("文字图片")]
    public Sprite _textPic;
    public FinishNode _finishNode;
    public Transform _rewordSprite;
    public ParticleSystem _finishParticle;

    public AudioClip _finishSound;

    public override void initOnCreate()
    {
        _openAction._overCallFunc = this.onOpened;

        for (int i = 0; i < _boxs.Length; i++)
        {
            // The name keeps the box's original index after onOpened reorders _boxs.
            _boxs[i].name = "" + i;
            Button btn = _boxs[i].GetComponent<Button>();
            btn.enabled = false;
            // btn is declared inside the loop, so each listener captures its own button.
            btn.onClick.AddListener(() =>
            {
                onClickBox(btn);
            });
        }
    }
	//打开宝箱界面
    protected override void onOpened()
    {
        // maxIndex picks the box that hops, and lastIndex is a neighbour on whichever side exists.
        // With 3 boxes and maxIndex 2, lastIndex is 1 and dirFlag is -1.
        int maxIndex = Random.Range(0, _boxs.Length);
        int times = 5;
        int lastIndex = maxIndex == _boxs.Length - 1 ? maxIndex - 1 : maxIndex + 1;
        int dirFlag = maxIndex == _boxs.Length - 1 ? -1 : 1;
        MGroupAction action = gameObject.AddComponent<MGroupAction>();
        // Each hop needs two entries: a parabola for the hopping box and a straight move for the
        // neighbour.
        action._ak_kind = new MGroupAction.ActionKind[times * 2];
        action._ak_transform = new Transform[times * 2];
        action._ak_runTimeDelay = new float[times * 2];
        action._ak_fPara = new float[times * 2];
        // Three vectors per hop: the parabola's end and peak, then the other box's target.
        action._ak_vec2Para = new Vector2[times * 3];

        // Slot positions are read once. Later swaps only reorder _boxs, so poses[k] always stays
        // screen slot k.
        Vector2[] poses = new Vector2[_boxs.Length];
        for(int i = 0; i < _boxs.Length; i++)
        {
            poses[i] = new Vector2(_boxs[i].position.x, _boxs[i].position.y);
        }

        for (int i = 0; i < times; i++)
        {
            action._ak_kind[i * 2] = MGroupAction.ActionKind.AK_posParabola;
            action._ak_kind[i * 2 + 1] = MGroupAction.ActionKind.AK_posToSimple;
            action._ak_transform[i * 2] = _boxs[maxIndex];
            action._ak_transform[i * 2 + 1] = _boxs[lastIndex];
            action._ak_runTimeDelay[i * 2] = 0.35f;
            action._ak_runTimeDelay[i * 2 + 1] = 0f;
            action._ak_fPara[i * 2] = 0.3f;
            action._ak_fPara[i * 2 + 1] = 0.3f;
            action._ak_vec2Para[i * 3] = poses[lastIndex];
            action._ak_vec2Para[i * 3 + 2] = poses[maxIndex];
            // The arc's peak is the midpoint of the two slots raised by one unit.
            action._ak_vec2Para[i * 3 + 1] = (action._ak_vec2Para[i * 3] + action._ak_vec2Para[i * 3 + 2]) / 2 + new Vector2(0, 1);

            // After the swap, _boxs[k] is again the box headed for slot k, so later hops find
            // boxes by their new slot.
            Transform temp = _boxs[maxIndex];
            _boxs[maxIndex] = _boxs[lastIndex];
            _boxs[lastIndex] = temp;

            // Both indices step together and bounce when lastIndex passes an end, so the same box
            // keeps hopping. With 3 boxes starting at maxIndex 0, it visits slots 0, 1, 2, 1, 0,
            // 1.
            maxIndex += dirFlag;
            lastIndex += dirFlag;
            if(dirFlag == 1)
            {
                if(lastIndex >= _boxs.Length)
                {
                    lastIndex = _boxs.Length - 2;
                    dirFlag = -1;
                }
            }
            else
            {
                if(lastIndex < 0)
                {
                    lastIndex = 1;
                    dirFlag = 1;
                }
            }
        }

        action.runAction();

        // The buttons were disabled in initOnCreate and are only enabled here, once the shuffle
        // group finishes.
        action._overCallFunc = () =>
        {
            for (int i = 0; i < _boxs.Length; i++)
            {
                Button btn = _boxs[i].GetComponent<Button>();
                btn.enabled = true;
            }
        };
    }

    private void onClickBox(Button btn)
    {
        // 初始化点击动画
        int id;
        int topicId = 0;
        int flag = 0;
        // Picks one of three topic ranges at random, then an offset within it. It retries while
        // that topic's "lock_" key is already 1. After 10 tries the last pick is kept even if
        // already set.
        do
        {
            flag++;
            id = Random.Range(0, 3);
            switch (id)
            {
                case 0:
                    topicId = 35 + Random.Range(0, 14);
                    break;
                case 1:
                    topicId = 86 + Random.Range(0, 14);
                    break;
                case 2:
                    topicId = 111 + Random.Range(0, 6);
                    break;
            }
        }
        while (PlayerPrefs.GetInt("lock_" + topicId, 0) == 1 && flag < 10);
        // The chosen topic is recorded so later taps prefer other topics.
        PlayerPrefs.SetInt("lock_" + topicId, 1);

        Texture2D reworld = Resources.Load(Info._rewordPixNames[topicId]) as Texture2D;
        SpriteRenderer sp = _rewordSprite.GetComponent<SpriteRenderer>();
        // The sprite's pivot sits at (0.5, 0.2), in the lower part of the picture.
        sp.sprite = Sprite.Create(reworld, new Rect(0, 0, reworld.width, reworld.height), new Vector2(0.5f, 0.2f));
        if(topicId >= 10 && topicId <= 24)
        {
            sp.color = new Color(Info._level2Colors[topicId - 10].x / 255, Info._level2Colors[topicId - 10].y / 255, Info._level2Colors[topicId - 10].z / 255, 1);
        }
        else if(topicId >= 60 && topicId <= 74)
        {
            sp.color = new Color(Info._level2Colors[topicId - 60].x / 255, Info._level2Colors[topicId - 60].y / 255, Info._level2Colors[topicId - 60].z / 255, 1);
        }

        Info._levelCount++;

        for (int i = 0; i < _boxs.Length; i++)
        {
            Button tempBtn = _boxs[i].GetComponent<Button>();
            tempBtn.enabled = false;

            // Boxes are compared by their index names rather than by reference.
            if (int.Parse(_boxs[i].name) != int.Parse(btn.name))
            {
                // Every other box springs past 1.2 and then shrinks to nothing over 0.2 seconds.
                MScaleSpringAction bounceAction = _boxs[i].gameObject.AddComponent<MScaleSpringAction>();
                bounceAction._targetScale = Vector2.zero;
                bounceAction._springScale = new Vector2(1.2f, 1.2f);
                bounceAction.setAutoDestory(true);
                bounceAction._transform = _boxs[i];
                bounceAction._duringTime = 0.2f;

                bounceAction.runAction();
            }
            else
            {
                // The tapped box grows to 1.2 and moves toward (0, -0.5). It then shows its open
                // picture and the text sprite.
                MGroupAction willOpenAction = _boxs[i].gameObject.AddComponent<MGroupAction>();
                willOpenAction._ak_kind = new MGroupAction.ActionKind[] { MGroupAction.ActionKind.AK_scaleSimple, MGroupAction.ActionKind.AK_posToSimple };
                willOpenAction._ak_transform = new Transform[] { btn.transform, btn.transform };
                willOpenAction._ak_runTimeDelay = new float[]{0.3f, 0};
                willOpenAction._ak_fPara = new float[] { 0.5f, 0.5f };
                willOpenAction._ak_vec2Para = new Vector2[] { Vector2.one * 1.2f, new Vector2(0, -0.5f) };

                willOpenAction.setAutoDestory(true);
                willOpenAction._overCallFunc = () =>
                {
                    // The open picture is chosen by the box's original index, taken from its name.
                    btn.GetComponent<Image>().sprite = _boxOpenPics[int.Parse(btn.name)];
                    _text.GetComponent<Image>().sprite = _textPic;
                };

                MGroupAction clickAction = _rewordSprite.gameObject.AddComponent<MGroupAction>();
                clickAction._ak_kind = new MGroupAction.ActionKind[] { MGroupAction.ActionKind.AK_scaleSpring, 
                    MGroupAction.ActionKind.AK_scaleSimple, MGroupAction.ActionKind.AK_posBySpring, 
                    MGroupAction.ActionKind.AK_scaleSpring,
                    MGroupAction.ActionKind.AK_scaleSpring};
                clickAction._ak_transform = new Transform[] { 
                    _rewordSprite.transform, 
                    btn.transform, _rewordSprite.transform, 
                    _rewordSprite.transform,
                    _rewordSprite.transform};
                clickAction._ak_runTimeDelay = new float[] { 0f, 0.6f, 0f, 1.5f, 1.5f};
                clickAction._ak_fPara = new float[] { 0.5f, 0.5f, 1.4f, 1.4f, 1.4f };
                // Reward scales are divided by the texture's width so pictures of any width end at
                // the same size. For a texture 200 pixels wide, 100 * 100 / 200 = 50.
                clickAction._ak_vec2Para = new Vector2[] { 
                    Vector2.one*100* 100/ reworld.width,
                    Vector2.one*120*100/ reworld.width,
                    Vector2.zero,
                    new Vector2(0.01f,1)* -1,
                    new Vector2(0.01f,1f)*1f,
                    Vector2.one*100*100/ reworld.width,
                    Vector2.one*130*100/ reworld.width,
                    Vector2.one*100*100/ reworld.width,
                    Vector2.one*130*100/ reworld.width
                };

                // The reward animation starts only after the box has opened.
                willOpenAction._nextAction = clickAction;
                clickAction._overCallFunc = () =>
                {
                    _finishNode.playLoadding("map");
                    // A level unlock is flagged when the saved "successedLevel" is below
                    // "curLevel" + 1. For example, 2 and 2 give 2 < 3.
                    if (PlayerPrefs.GetInt("successedLevel", 0) < PlayerPrefs.GetInt("curLevel", 0) + 1)
                    {
                        MSenceManager._isUnLockLevel = true;
                    }
                };

                willOpenAction.runAction();
            }
        }
        // The particles and the sound play once for the tap, not once per box.
        _finishParticle.transform.position = transform.position;
        _finishParticle.Play();

        _audioPlayer.PlayOneShot(_finishSound);
    }
}
