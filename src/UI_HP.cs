/*
 * Draws the player's hearts each frame: one image per 2 points of max health, followed by the
 * ethereal hearts. Images are rebuilt only when max or ethereal health changes; otherwise only
 * their sprites are updated from the current values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class UI_HP : MonoBehaviour
{
    public Sprite spriteHPFull;
    public Sprite spriteHPHalf;
    public Sprite spriteHPEmpty;
    public Sprite spriteHPEtherealFull;
    public Sprite spriteHPEtherealHalf;
    public GameObject hpImg;

    Image[] imgs;

    int _currentMaxHP = -1;
    private HorizontalLayoutGroup _hlg;
    int _currentEtherealHearts;

    // Start is called before the first frame update
    void Start()
    {
        _hlg = this.GetComponent<HorizontalLayoutGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameHandler.instance.playerLiving == null)
        {
            Debug.Log("Player is kill :(  HP can not refresh");
            return;
        }

        int _maxHealth = GameHandler.instance.playerLiving.maxHealth;
        int _currentHealth = GameHandler.instance.playerLiving.health;

        int _etherealHeart = GameHandler.instance.playerLiving.etherealHealth;

        int _destructionLoop = 0;
        if (_currentMaxHP != _maxHealth || _currentEtherealHearts != _etherealHeart)
        {
            // DestroyImmediate lowers childCount at once, which ends this loop and makes the later
            // spacing count only the new images. The loop stops after at most 100 deletions.
            while (this.transform.childCount > 0 && _destructionLoop < 100)
            {
                _destructionLoop++;
                GameObject.DestroyImmediate(this.transform.GetChild(0).gameObject);
            }

            _currentMaxHP = GameHandler.instance.playerLiving.maxHealth;
            _currentEtherealHearts = GameHandler.instance.playerLiving.etherealHealth;

            imgs = new Image[_maxHealth+_etherealHeart];

            for (int i = 0; i < _maxHealth+_etherealHeart; i+=2)
            {
                var _obj = Instantiate(hpImg, this.transform, true) as GameObject;
                imgs[i / 2] = _obj.GetComponent<Image>();
                _obj.transform.SetParent(this.transform);
                _obj.transform.localRotation = Quaternion.identity;
                RectTransform _rect = _obj.GetComponent<RectTransform>();
                _rect.anchoredPosition3D = Vector3.zero;
                _obj.transform.localScale = Vector3.one;
            }



            // Spacing shrinks as hearts are added and is never positive: 6 images give 420 / 6 -
            // 70 = 0, and 10 images give 42 - 70 = -28.
            _hlg.spacing = Mathf.Min(420 / (this.transform.childCount) - 70, 0);


        }

        // Each image covers two points. An even index sets the image full or empty, and the next
        // odd index overrides it with half when health ends there: health 3 makes image 1 full at
        // i = 2, then half at i = 3.
        for (int i = 0; i < _maxHealth; i++)
        {
            if (i % 2 != 0)
            {
                if (i == _currentHealth)
                {
                    imgs[i / 2].sprite = spriteHPHalf;
                }

            }
            else
            {
                imgs[i / 2].sprite = (_currentHealth > i ? spriteHPFull : spriteHPEmpty);
            }
        }

        // Ethereal hearts follow the max-health images. An odd index fills an image, and the last
        // point of an odd count gives a half: 3 ethereal points with max 6 show image 3 full and
        // image 4 half.
        for (int i = 0; i < _etherealHeart; i++)
        {
            if (i % 2 == 0)
            {
                if (i + 1 == _etherealHeart)
                {
                    imgs[(i + _maxHealth) / 2].sprite = spriteHPEtherealHalf;
                }
            }
            else
            {
                imgs[(i + _maxHealth) / 2].sprite = spriteHPEtherealFull;
            }

        }
    }
}
