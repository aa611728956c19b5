/*
 * Shows a gallery entry's images full-screen and steps through them with a cross-fade. ShowCg
 * stores the entry, goes back to its first image and fades the view in. Next and Prev put the old
 * image on backImage and fade the new one in on foreImage above it. Close, which a right click
 * also fires, fades and scales the view and deactivates it once the scale tween completes.
 */
using DefaultNamespace;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using ParadoxNotion.Design;

public class CGViewer : MonoBehaviour
{
    public Image foreImage;
    public Image backImage;
    public int diffIndex;
    public Transform content;
    public CanvasGroup canvasGroup;

    private CgItemData _cgItemData;

    protected CgItemData CgItemData
    {
        get => _cgItemData;
        set => _cgItemData = value;
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        foreImage.DOKill();
        content.DOKill();
        canvasGroup.DOFade(0, 0.5f).SetEase(Ease.Linear);

        content.DOScale(1.1f, 0.5f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });

    }
    
    public void ShowCg(CgItemData data)
    {
        canvasGroup.alpha = 0;
        Open();
        diffIndex = 0;
        _cgItemData = data;
        // Both images start on the first sprite with the front one transparent, so the fade-in
        // shows no change of picture.
        foreImage.sprite = CgItemData.unlockImages[diffIndex];
        backImage.sprite = CgItemData.unlockImages[diffIndex];
        foreImage.color = new Color(255, 255, 255, 0);
        backImage.color = new Color(255, 255, 255, 255);
        // Killing pending tweens stops a leftover fade, or Close's scale and its deactivation, from
        // spoiling the new opening.
        foreImage.DOKill();
        content.DOKill();
        canvasGroup.DOKill();
        foreImage.DOFade( 1, 0.5f);
        // A zero-length scale to 1.1 sets the starting point, so the view settles from 1.1 down to
        // 1 as it opens.
        content.DOScale(1.1f, 0);
        content.DOScale(1, 0.5f).SetEase(Ease.OutExpo);
        canvasGroup.DOFade(1, 0.5f).SetEase(Ease.Linear);
    }

    private void Update()
    {
        if(Input.GetMouseButtonDown(1))
        {
            Close();
        }
    }

    public void Next()
    {
        if (CgItemData == null) return;

        int lastIndex = diffIndex; 

        // On the last image Next closes the viewer rather than wrapping; with 3 images, calling
        // Next at index 2 closes it.
        if (diffIndex < CgItemData.unlockImages.Count - 1)
        {
            diffIndex++;
        }
        else
        {
            Close();
            return;
        }
        backImage.sprite = CgItemData.unlockImages[lastIndex];
        // The front image turns transparent before its sprite changes, so the swap is hidden and
        // the old picture, now on backImage, shows until the fade-in covers it.
        foreImage.DOFade(0, 0);
        foreImage.sprite = CgItemData.unlockImages[diffIndex];
        foreImage.DOFade(1, 0.5f);

    }


    public void Prev()
    {
        if (CgItemData == null) return;

        int last = diffIndex; 

        // Unlike Next, Prev wraps: with 3 images it goes from index 0 to index 2.
        if (diffIndex > 0)
        {
            diffIndex--;
        }
        else
        {
            diffIndex = CgItemData.unlockImages.Count - 1;
        }
        backImage.sprite = CgItemData.unlockImages[last];
        foreImage.DOFade(0, 0);
        foreImage.sprite = CgItemData.unlockImages[diffIndex];
        foreImage.DOFade(1, 0.5f);

    }


}
