/*
 * Shows one social-media post of the equality game. SetQuestion fills in the name, text, optional
 * image, avatar and a made-up time stamp from a question, and hides the text or image parts the
 * post doesn't use. SetSpriteLookup must run first, because SetQuestion looks sprites up through
 * it. SlideOut plays a slide animation and locks the buttons. When Update sees that the animation
 * has stopped, it tells the owning Minigame_Equality through PanelGone and destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

public class Minigame_MediaPanel : MonoBehaviour
{
    public Image personsFace;
    public Text personsName;
    public Text timeSincePost;
    public Text bodyText;
    public Image bodyImage;
    public Animation animation_slideOut;
    public Animation animation_slideOutLeft;
    public bool bPlayingAnim;
    private SpriteNameMapping defaultImages;

    public Minigame_Equality_Question mgq;

    Button[] answerButtons;
    LayoutElement layoutElement;

    /// <summary>
    /// Image height cap, which Awake scales by the screen aspect: a screen 1920 high and 1080 wide
    /// gives 550 × 1.78 ≈ 978.
    /// </summary>
    float heightLimit = 550.0f;
    [SerializeField]
    public List<GameObject> bodyTextRemoves;
    public List<GameObject> bodyImageRemoves;
    public LayoutElement bodyBorderLeft;
    public LayoutElement bodyBorderRight;

    void Awake()
    {
        layoutElement = bodyImage.GetComponent<LayoutElement>();
        heightLimit *= (float)Screen.height / (float)Screen.width;
    }

    public int GetCorrectResult()
    {
        return mgq.CorrectResult;
    }

    public string GetExplanation()
    {
        return mgq.Explanation;
    }

    public void SetSpriteLookup(SpriteNameMapping defaultImages)
    {
        this.defaultImages = defaultImages;
    }

    public void SetQuestion(Minigame_Equality_Question mgq)
    {
        this.mgq = mgq;

        this.bodyText.text = mgq.messageText;
        if (bodyText.text == string.Empty)
        {
            foreach (GameObject obj in bodyTextRemoves)
                obj.SetActive(false);
        }

        personsName.text = mgq.Name;

        Sprite _sprite = null;

        if (mgq.messageImage != string.Empty)
        {
            _sprite = defaultImages.FindSpriteFromName(mgq.messageImage);
        }

        if (_sprite != null)
        {
            bodyImage.sprite = _sprite;
            bodyImage.enabled = true;
            // Height follows the texture's aspect at the current width: width 800 with a 1000 ×
            // 2000 texture gives 1600.
            layoutElement.minHeight = layoutElement.minWidth * (float)bodyImage.sprite.texture.height / (float)bodyImage.sprite.texture.width;

            //nasty hack for scaling the panel.
            if (layoutElement.minHeight > heightLimit)
            {
                // Example: a cap of 978 over a height of 1600 scales width 800 to about 489. Equal
                // borders each grow by about 156, so the row keeps its width; otherwise the right
                // border takes all 311.
                float scale = heightLimit / layoutElement.minHeight;
                float oldWidth = layoutElement.minWidth;
                layoutElement.minWidth *= scale;
                if (bodyBorderLeft != null && bodyBorderRight != null)
                {
                    if (bodyBorderLeft.minWidth == bodyBorderRight.minWidth)
                    {
                        bodyBorderLeft.minWidth += (oldWidth - layoutElement.minWidth) * 0.5f;
                        bodyBorderRight.minWidth += (oldWidth - layoutElement.minWidth) * 0.5f;
                    }
                    else
                    {
                        bodyBorderRight.minWidth += (oldWidth - layoutElement.minWidth);
                    }
                }
            }
            // Recomputed from the new width, so a scaled image ends at the cap: 489 × 2 ≈ 978.
            layoutElement.minHeight = layoutElement.minWidth * (float)bodyImage.sprite.texture.height / (float)bodyImage.sprite.texture.width;
        }
        else
        {
            foreach (GameObject obj in bodyImageRemoves)
                obj.SetActive(false);
        }
        
        _sprite = defaultImages.FindSpriteFromName(mgq.Avatar);

        if (_sprite != null)
        {
            personsFace.sprite = _sprite;
            personsFace.enabled = true;
        }

        int postAge = 0;

        string sinceStr = string.Empty;

        // Type 0 gives a relative age, type 1 a full date, and any other type an empty label.
        switch (mgq.SocialMediaType)
        {
            case 0:
                // Integer Range excludes the top value, so postAge is 20 to 129. Below 59 it shows
                // seconds; 59 to 118, minus 59, shows minutes; 119 to 129, minus 118, shows 1 to
                // 11 hours, raised to at least 2. Example: 125 becomes "7 hours ago".
                postAge = UnityEngine.Random.Range(20, 130);

                sinceStr = "1 minute ago";
                if (postAge < 59)
                {
                    if (postAge < 2)
                        postAge = 2;

                    sinceStr = postAge.ToString() + " seconds ago";
                }
                else
                {
                    postAge -= 59;

                    if (postAge < 60)
                    {
                        if (postAge < 2)
                            postAge = 2;

                        sinceStr = postAge.ToString() + " minutes ago";
                    }
                    else
                    {
                        postAge -= 59;
                        if (postAge < 2)
                            postAge = 2;

                        sinceStr = postAge.ToString() + " hours ago";
                    }
                }
                break;
            case 1:
                DateTime date = System.DateTime.Now;
                // Subtracts up to 2 days, 22 hours, 58 minutes and 58 seconds from the current
                // local time, since each upper bound is excluded.
                date -= new TimeSpan(UnityEngine.Random.Range(0, 3), UnityEngine.Random.Range(0, 23), UnityEngine.Random.Range(0, 59), UnityEngine.Random.Range(0, 59));
                sinceStr = date.ToLongDateString() + " " + date.ToShortTimeString();
                break;
        }

        this.timeSincePost.text = sinceStr;
    }

    void Start()
    {
        animation_slideOut.Stop();
        // The buttons are gathered here, so ButtonsOff relies on Start having run.
        answerButtons = this.GetComponentsInChildren<Button>();
    }

    void ResetPanel()
    {
        // The search starts from the parent's object, so it finds the Minigame_Equality the post
        // sits under.
        var eqMini = this.transform.parent.gameObject.GetComponentInParent<Minigame_Equality>();
        if (eqMini)
        {
            eqMini.PanelGone(this.gameObject);
        }
        Destroy(this.gameObject);
    }

    void Update()
    {
        if (!animation_slideOut.isPlaying)
        {
            CanvasGroup cg = this.GetComponent<CanvasGroup>();
            // Fades in at 2 per second, so from 0 the panel is fully shown in half a second.
            if (cg.alpha < 1.0f)
                cg.alpha += Time.deltaTime * 2.0f;
            // bPlayingAnim set while the clip is stopped means the slide-out has finished, so the
            // panel removes itself.
            if (bPlayingAnim)
            {
                ResetPanel();
            }
        }
        else
        {
            var lEls = this.gameObject.GetComponentsInChildren<LayoutElement>();
            foreach (LayoutElement lEl in lEls)
            {
                // Applied on every frame of the clip, so heights shrink along with the scale: at
                // 0.9 for three frames, a height keeps 0.729 of its size.
                lEl.minHeight *= this.transform.localScale.y;
            }
        }
    }

    public void SlideOut(bool bLeft, string extension = "")
    {
        if (bLeft == true)
            animation_slideOut.Play("SlideOutPanelLeft" + extension);
        else
            animation_slideOut.Play("SlideOutPanelRight" + extension);
        // Marks the slide-out as started, which Update uses to detect its end.
        bPlayingAnim = true;

        ButtonsOff();
    }

    public void StopAnimation()
    {
    }

    public void ButtonsOff()
    {
        foreach (Button b in answerButtons)
        {
            b.interactable = false;
        }
    }
}
