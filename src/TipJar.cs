/*
 * Shows the player's money as a currency string that scrolls from the old total to the new one,
 * with a coin sound and particles. When tips are included, a tip label, a tip sound and a second
 * scroll follow after the first scroll ends. The end of a session resets the display to zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TipJar : MonoBehaviour {

    [SerializeField]
    private Text        _Text;
    [SerializeField]
    private AudioClip[] _TipSFX;
    [SerializeField]
    private AudioSource _AudioSource;
    [SerializeField]
    private ParticleSystem _PesosParticles;
    [SerializeField]
    private GameObject  _TipParticles;
    [SerializeField]
    private Text        _TipLabel;
    [SerializeField]
    private GameObject  _TipLabelGroup;
    [SerializeField]
    private float       _ScrollTime = 2.0f;

	void Start () {
        if (_AudioSource == null) {
            _AudioSource = GetComponent<AudioSource>();
        }

        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
	}

    public void HandleGameSessionEnded(GameSession inGameSession) {
        _Text.text = (0).ToString("C");
    }

    /// <summary>
    /// Waits 0.3 s past the scroll time so the earnings scroll has ended. Example: going from 10 to
    /// 25 with tips of 5, the display scrolls 10 to 25, then the label shows "$5" and the tip word,
    /// then the display scrolls 25 to 30.
    /// </summary>
    public IEnumerator TipsEarned (int total, int tipsEarned) {
        yield return new WaitForSeconds(_ScrollTime + 0.3f);
        _TipParticles.SetActive(true);
        _TipLabel.text = "$" + tipsEarned.ToString() + " " + LocalizationManager.Instance.Get("Tip") + "!!";
        _TipLabelGroup.SetActive(true);
        _AudioSource.clip = _TipSFX[1];
        _AudioSource.Play();
        yield return new WaitForSeconds(_TipLabelGroup.GetComponent<Animation>().clip.length + 0.2f);
        _TipLabelGroup.SetActive(false);
        _TipParticles.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        int newAmount = total + tipsEarned;
        StartCoroutine(UpdateAmount(total, newAmount));
    }

    public void UpdateMoneyEarned(int inOldAmount, int inNewAmount, int tips) {
        StartCoroutine(UpdateAmount(inOldAmount, inNewAmount));
        _AudioSource.clip = _TipSFX[0];
        _AudioSource.Play();
        _PesosParticles.Play();
        if (tips > 0) {
            StartCoroutine(TipsEarned(inNewAmount, tips));
        }
    }

    /// <summary>
    /// Interpolates linearly by elapsedTime/_ScrollTime each frame, then writes the exact target.
    /// If _ScrollTime is zero or less, only the final value is shown.
    /// </summary>
    private IEnumerator UpdateAmount(int inOldAmount, int inNewAmount) {
        float elapsedTime = 0.0f;
        while(elapsedTime < _ScrollTime) {
            _Text.text = Mathf.Lerp(inOldAmount, inNewAmount, elapsedTime/_ScrollTime).ToString("C");
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        _Text.text = inNewAmount.ToString("C");
    }

    private void OnDestroy() {
        GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
    }
}
