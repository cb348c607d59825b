/*
 * Blinks an Image by toggling its enabled state each time more than time seconds (0.75 by default)
 * have passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnimateBorder : MonoBehaviour
{
    [SerializeField]
    private Image _ThisImage;
    private float timer;

    [SerializeField]
    private float time = .75f;


    void Start()
    {
        _ThisImage = GetComponent<Image>();
    }

    private void Update()
    {
        timer += Time.deltaTime;
        if(timer > time)
        {
            // Leftover time past the threshold is dropped, so each blink lasts slightly longer
            // than time.
            timer = 0;
            if(_ThisImage.enabled)
            {
                _ThisImage.enabled = false;
            }
            else
            {
                _ThisImage.enabled = true;
            }
        }
    }

}
