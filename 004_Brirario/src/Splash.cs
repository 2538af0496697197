/*
 * Stretches the splash image to fill the orthographic main camera's view. On Start it sends a user
 * with no tier-1 progress straight into the first Endless level and everyone else to the Garage
 * scene.
 */
using UnityEngine;

public class Splash : MonoBehaviour
{
    public GameObject splashImage;

    public ZZPostEffect	postEffect;

    private void Awake()
    {
        // Scale splashImage
        Vector3 tmp = new Vector3();

        // Height is twice the orthographic size and width follows the screen aspect, e.g. size 5
        // at 1920×1080 gives 10 by about 17.8.
        tmp.y = Camera.main.orthographicSize * 2f;
        tmp.x = tmp.y * ((float) Screen.width / Screen.height);
        tmp.z = 1f;

        splashImage.transform.localScale = tmp;

        //Обеспечиваем плавный подгруз ресов для загрузочного экрана
        Time.maximumDeltaTime = 10.0f;
    }

    private void SStart()
    {
        if (User.Me.GetActualmissionLevel(eTier.tier1) <= 0)
        {
            CGame.ActualTier = eTier.tier1;
            CGame.ActualLevelId = 0;
            Application.LoadLevel("Endless");
        }
        else
        {
            Application.LoadLevel("Garage"); 
        }
    }

    private void Start()
    {
        SStart();
    }
}
