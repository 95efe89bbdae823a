/*
 * Saves PNG screenshots under Application.dataPath when K is pressed. On that frame, LateUpdate
 * renders Camera.main twice into offscreen textures at the two configured sizes and writes each
 * image. A coroutine started on enable then reads the finished screen at end of frame and writes
 * it with a "_ui" label. The shared flag ties the two together: LateUpdate sets it from the key
 * each frame, and the coroutine reads it after resuming, which happens after LateUpdate.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Utils
{
    public class ScreenShotMaker : MonoBehaviour
    {
        bool takeHiResShot = false;

        public int resWidth1 = 2208;
        public int resHeight1 = 1242;

        public int resWidth2 = 2732;
        public int resHeight2 = 2048;

        /// <summary>
        /// Example: 2208, 1242 and "_ui" give screen_2208x1242_&lt;timestamp&gt;_ui.png. The
        /// timestamp resolves only to the second, so the label is what keeps the screen capture
        /// from overwriting the camera render of the same size.
        /// </summary>
        public static string ScreenShotName(int width, int height, string lable = "")
        {
            return string.Format("{0}/screen_{1}x{2}_{3}{4}.png",
            Application.dataPath, width, height,
            System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"), lable);

        }

        //Call at runtime to mark the screen shot
        public void TakeHiResShot()
        {
            takeHiResShot = true;
        }

        void OnEnable()
        {
            StartCoroutine(ScreenWaitEndFrame(resWidth1, resHeight1));
        }

        IEnumerator ScreenWaitEndFrame(int resWidth, int resHeight)
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                // The file is named after the size passed in, but the pixels read are the full
                // Screen.width by Screen.height, with everything drawn that frame.
                if (takeHiResShot)
                {

                    RenderTexture buffer = new RenderTexture(Screen.width, Screen.height, 24);

                    //Create a new texture with the width and height of the screen
                    Texture2D res = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
                    //Read the pixels in the Rect starting at 0,0 and ending at the screen's width and height
                    res.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

                    Destroy(buffer);

                    byte[] bytes = res.EncodeToPNG();
                    Destroy(res);

                    string _screenShotName = ScreenShotName(resWidth, resHeight, "_ui");
                    File.WriteAllBytes(_screenShotName, bytes);
                    Debug.Log(string.Format("Took screenshot to: {0}", _screenShotName));
                }
            }
        }

        void LateUpdate()
        {
            takeHiResShot = false;
            takeHiResShot |= Input.GetKeyDown("k");
            if (takeHiResShot)
            {

                ScreenTake(resWidth1, resHeight1);

                ScreenTake(resWidth2, resHeight2);

            }
        }

        void ScreenTake(int resWidth, int resHeight)
        {
            // The render texture
            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            Camera.main.targetTexture = rt;
            Texture2D res = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            Camera.main.Render();
            // ReadPixels copies from the active render texture, so rt must be made active after
            // Render and before the read. Both settings are then reset so the camera draws to the
            // screen again.
            RenderTexture.active = rt;
            res.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            Camera.main.targetTexture = null;
            RenderTexture.active = null;

            Destroy(rt);

            byte[] bytes = res.EncodeToPNG();
            Destroy(res);

            string _screenShotName = ScreenShotName(resWidth, resHeight);
            File.WriteAllBytes(_screenShotName, bytes);
            Debug.Log(string.Format("Took screenshot to: {0}", _screenShotName));
        }
    }
}
