using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace UI
{
    public class SharedBtn : MonoBehaviour
    {

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        void OnDestroy()
        {
            GetComponent<Button>().onClick.RemoveListener(OnClick);
        }

        void OnClick()
        {
            StartCoroutine(SaveScreenshot());
        }

        /// <summary>
        /// Reading the screen must wait for end of frame so the whole frame has been rendered into
        /// the buffer.
        /// </summary>
        IEnumerator SaveScreenshot()
        {
            //wait for graphics to render
            yield return new WaitForEndOfFrame();

            //create a texture to pass to encoding
            int width = Screen.width;
            int height = Screen.height;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

            //put buffer into texture
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            UM_ShareUtility.ShareMedia(string.Empty, "#WarBoxes", tex);


        }
        // Update is called once per frame
        void Update()
        {
           
        }
    }
}
