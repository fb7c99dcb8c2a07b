/*
 * Fills a card's front from a Card model: localized title and description, theme colors and text
 * layout anchors. It also sets the card art. It also provides highlight and glow tweens, transform
 * helpers and a shake animation. setCard chooses between the card's real face and its anonymous
 * face. That choice depends on which player owns the card's side and who is watching.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class GUICardFront : MonoBehaviour
{
    public UnityEngine.UI.Image highlight;
    public UnityEngine.UI.RawImage background;

    public UnityEngine.RectTransform titleRect;
    public UnityEngine.RectTransform descriptionRect;
    public UnityEngine.UI.Text title;
    public TextMeshProUGUI description;
    public CanvasGroup canvasGroup;

    public Card card { get; private set; }
    public void setCard(Card c)
    {
        ScenarioModel s = GM.currentScenario;
        if (c == null)
        {
            return;
        }
        card = c;
        string graphxPath = String.Empty;
        Player p = GM.sc.Players.with(c.Side);
        // The anonymous face is used only when the owning player exists and is a computer, an
        // email player, or not the current game watcher.
        bool shouldShow = p != null && (p.isComputer || GM.sc.isEmailPlayer(p) || (object)p != (object)GM.sc.currentGameWatcher(true));
        if (description != null)
        {
            // The anonymous text replaces the whole description, including the condition prefix.
            if (c.anonCard && shouldShow)
            {
                description.text = L.str(c.anonDesc);
            }
            else
            {
                description.text = "";
                if (!(string.IsNullOrEmpty(c.conditionDescription)))
                {
                    string str2 = L.str(c.conditionDescription);
                    // The condition is shown, in italics and followed by a blank line, only when
                    // localization returns text different from the raw key.
                    if (str2 != c.conditionDescription)
                    {
                        description.text = string.Format("<i>{0}</i>\n\n", str2);
                    }
                }

                description.text = description.text + L.str(c.Description);
            }
            if (GM.isDebugging && c.IsActive)
            {
                // In debug mode, active cards get a suffix with the turn and phase in which they
                // were last played.
                description.text = description.text + string.Format("\n[Debug]Played T{0} (Phase:{1})", (object) c.LastPlayTurn, (object) c.PhaseLastPlayed);
            }
            description.color = UIM.theme.cardDescriptionColor;
        }
        if (title != null)
        {
            if (c.anonCard && shouldShow)
            {
                title.text = L.str(c.anonTitle).ToUpper();
            }
            else
            {
				title.text = L.str(c.name).ToUpper();
            }
            if (c.redTitle)
            {
                title.color = UIM.theme.cardSpecialTitleColor;
            }
            else
            {
                title.color = UIM.theme.cardTitleColor;
            }
        }
        if (descriptionRect != null)
        {
            // Card layout values are percentages, so they are divided by 100 to give anchors. For
            // example, descXMin 10 and descXMax 90 give anchors 0.1 and 0.9. A zero sizeDelta
            // makes the rect fill its anchors exactly.
            descriptionRect.anchorMin = new Vector2((float) c.descXMin, (float) c.descYMin) / 100f;
            descriptionRect.anchorMax = new Vector2((float) c.descXMax, (float) c.descYMax) / 100f;
            descriptionRect.sizeDelta = Vector2.zero;
        }
        if (titleRect != null)
        {
            titleRect.anchorMin = new Vector2((float) c.titleXMin, (float) c.titleYMin) / 100f;
            titleRect.anchorMax = new Vector2((float) c.titleXMax, (float) c.titleYMax) / 100f;
            titleRect.sizeDelta = Vector2.zero;
        }
        // Without a side or main nation the background is left as it was. The text and layout
        // above have already been updated.
        if ((c.Side == null) || (c.Side.mainNation == null))
        {
            return;
        }
        if (background != null)
        {
            if (c.anonCard && shouldShow)
            {
                graphxPath = GM.currentScenario.pathToCardsGraphx(c.anonStamp);
            }
            else
            {
                graphxPath = GM.currentScenario.pathToCardsGraphx(c.stamp);
            }

            background.texture = MonoSingleton<AssetManager>.Instance.loadTexture(graphxPath, false, true, false, true, false);            
        }
    }
    public void blockRaycast(bool block)
    {
        if (canvasGroup != null)
        {
            canvasGroup.blocksRaycasts = block;
        }
    }
    public void setHighlight(bool state)
    {
        if (highlight == null)
        {
            return;
        }
        if (state)
        {
            // Alpha is set to zero before the object is activated, so the highlight fades in from
            // invisible rather than popping.
            highlight.color = new Color(highlight.color.r, highlight.color.g, highlight.color.b, 0f);
            highlight.gameObject.SetActive(true);
            highlight.DOFade(1, 0.2f);
        }
        else
        {
            // When the fade-out completes, the highlight object is deactivated.
            highlight.DOFade(0, 0.2f).OnComplete(onCompleteHighlight);
        }
    }
    DG.Tweening.Tweener blinkTween = null;
    public void setGlow(bool state)
    {
        if (highlight == null)
        {
            return;
        }
        if (state)
        {
            highlight.color = new Color(highlight.color.r, highlight.color.g, highlight.color.b, 0f);
            highlight.gameObject.SetActive(true);
            // The fade repeats forever as a yoyo. The tween is kept so that turning glow off can
            // stop it.
            blinkTween = highlight.DOFade(1, 0.5f).SetLoops(-1,LoopType.Yoyo);
        }
        else
        {
            // The looping tween is killed before the fade-out so the two tweens do not fight over
            // alpha. Unlike setHighlight, this leaves the object active.
            UnityUtil.SecureKill(blinkTween);
            highlight.DOFade(0, 0.2f);
        }
    }
    protected void onCompleteHighlight()
    {
        highlight.gameObject.SetActive(false);
    }
    public void setRotation(float r)
    {
        RectTransform f = GetComponent<RectTransform>();
        if ((f == null))
        {
            return;
        }
        Quaternion quaternion;
        quaternion = new Quaternion();
        quaternion.eulerAngles = new Vector3(0, 0, r);
        f.localRotation = quaternion;
    }
    public void setWidth(float w)
    {
        RectTransform rt = GetComponent<RectTransform>();
        if ((rt == null))
        {
            return;
        }
        // The current height is kept and only the width changes.
        Rect rect = rt.rect;
        float height = rect.height;
        rt.sizeDelta = new Vector2(w, height);
    }
    public void setAnchor(float minX, float minY, float maxX, float maxY)
    {
        RectTransform rt = GetComponent<RectTransform>();
        if ((rt == null))
        {
            return;
        }
        rt.anchorMax = new Vector2(maxX, maxY);
        rt.anchorMin = new Vector2(minX, minY);
    }
    public void setPivot(float x, float y)
    {
        RectTransform rt = GetComponent<RectTransform>();
        if ((rt == null))
        {
            return;
        }
        rt.pivot = new Vector2(x, y);
    }
    public void setActive(bool state)
	{
		 gameObject.SetActive(state);
	}

    public void doShockAnimation()
    {
        // The punch rotates around Z by a random 25 to 40 degrees over 3 seconds, with 5
        // vibrations and 0.5 elasticity.
        transform.DOPunchRotation(new Vector3(0, 0, SystemUtil.randomRange(25f, 40f)), 3.0f, 5, 0.5f);
    }
}
