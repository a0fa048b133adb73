using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    public UnityEngine.UI.Image targetImage;
    public Sprite[] sequence = new Sprite[0];

    public int speed = 12;


    private int currentStep = 0;

    public UISpriteAnimationType animationType;

    float deltaTimer = 0;

    void Update()
    {

        deltaTimer += Time.deltaTime;
        // Frames advance at most once per Update. A speed of 12 gives about 83 ms per frame, and a
        // speed of 0 makes the threshold infinite, which stops the animation.
        if (deltaTimer > (1f / speed))
        {
            currentStep++;

            // Wraps back to the first sprite, or holds the last one when played once. An empty
            // sequence still throws in UpdateSprite.
            if (currentStep >= sequence.Length)
            {
                currentStep = animationType == UISpriteAnimationType.once ? sequence.Length - 1 : 0;
            }

            UpdateSprite(currentStep);

            // Resetting to zero instead of subtracting the interval drops any leftover time, so
            // the real rate runs slightly below speed.
            deltaTimer = 0f;
        }
    }

    void UpdateSprite(int step)
    {
        targetImage.sprite = sequence[step];
    }
}
