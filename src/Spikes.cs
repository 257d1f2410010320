using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs one spike's life: fade in, trigger the next spike, shoot up, fade out, then return to the
/// pool.
/// </summary>
public class Spikes : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // At game over the sprite is made fully transparent and the spike goes back to the pool,
        // which stops its animation, so it can neither hit nor spawn after a retry.
        if (GameController.Instance.isGameOver)
        {
            transform.GetComponent<SpriteRenderer>().DOFade(0f, 0f);
            gameObject.SetActive(false);
        }
    }

    IEnumerator Animate()
    {
        // Starts invisible with the collider on, so the spike can hit even while it is still
        // fading in.
        transform.GetComponent<SpriteRenderer>().DOFade(0f, 0f);
        transform.GetComponent<PolygonCollider2D>().enabled = true;
        yield return new WaitForSeconds(.1f);
        // Fade time drops by 0.025 per point. Example: at 8 s appearanceTime and score 20, it is
        // 7.5 s. Above 20 the fade uses a fixed 0.7 s, and the waits below shrink no lower than
        // that, so the spike is fully shown before it rises.
        var realAppearanceTime = Mathf.Max(SpikeController.Instance.appearanceTime - ScoreManager.Instance.score * .025f, .7f);
        if (ScoreManager.Instance.score <= 20)
            transform.GetComponent<SpriteRenderer>().DOFade(1f, realAppearanceTime);
        else
            transform.GetComponent<SpriteRenderer>().DOFade(1f, .7f);

        yield return new WaitForSeconds(realAppearanceTime/2);
        
        // The next spike is chosen halfway through this one's fade, so spikes overlap in time.
        SpikeController.Instance.spikePosition = SpikeController.Instance.nextSpikePosition;
        SpikeController.Instance.DetermineNextSpike();
        yield return new WaitForSeconds(realAppearanceTime/2);
        transform.DOMoveY(2f, SpikeController.Instance.spikeUpSpeed);
        yield return new WaitForSeconds(SpikeController.Instance.waitTime);
        transform.GetComponent<SpriteRenderer>().DOFade(0f, SpikeController.Instance.disappearanceTime);
        // The collider turns off 0.3 s before the fade ends, which needs disappearanceTime to be
        // at least 0.3.
        yield return new WaitForSeconds(SpikeController.Instance.disappearanceTime - .3f);
        transform.GetComponent<PolygonCollider2D>().enabled = false;
        yield return new WaitForSeconds(.15f);
        gameObject.SetActive(false);
        yield return new WaitForSeconds(.1f);
    }

    /// <summary>
    /// OnEnable runs on every activation from the pool, so the animation restarts each time the
    /// spike is reused.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(Animate());
    }

}
