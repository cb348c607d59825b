/*
 * Cycles a UI graphic's colour through a list, moving to the next entry each time the interval
 * passes and wrapping to the start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITabletFlashingColors : MonoBehaviour {

    [SerializeField]
    private MaskableGraphic _Label;

    int currentColor;
    float timer;
    [SerializeField]
    Color[] colors = new Color[3] { Color.yellow, Color.red, new Color(1, 0.5f, 0) };
    [SerializeField]
    float time = 0.5f;
    
	// Use this for initialization
	void Start () {
        if (_Label == null)
        {
            _Label = GetComponent<MaskableGraphic>();
        }
        // Start shows the first colour and advances the index, so the first change in Update uses
        // the second colour.
        _Label.color = colors[currentColor];
        currentColor++;
	}
	
	// Update is called once per frame
	void Update () {
        timer += Time.deltaTime;

        if (timer > time)
        {
            // Only RGB is copied from the list; the graphic keeps its own current alpha.
            _Label.color = new Color(colors[currentColor].r, colors[currentColor].g, colors[currentColor].b,_Label.color.a);
            currentColor++;
            // The timer is reset to zero rather than reduced by the interval, so any overshoot is
            // dropped.
            timer = 0;
            if (currentColor >= colors.Length)
            {
                currentColor = 0;
            }
        }	
	}
}
