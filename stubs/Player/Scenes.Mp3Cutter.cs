// The MP3 cutter's scene (`-- mp3cutter`): the tool, its services and the device folder it writes to.
using System.IO;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterMp3Cutter() { AddTool("mp3cutter", BuildMp3Cutter); }

        private static void BuildMp3Cutter()
        {
            BuildAudioToolServices();
            Root<UIToast>("UIToast").gameObject.AddComponent<UIAnimation>();
            var cutter = Root<UIMp3CutterController>("Mp3Cutter");
            LabelledButton(cutter, "btnPause", "Pause");
            var loading = Child<Mp3Helper.UILoadingController>(cutter.transform, "UILoading");
            loading.gameObject.SetActive(false);
            Set(cutter, "UILoading", loading);
            // The device folder the cuts go to, made when missing.
            Directory.CreateDirectory((string)Get(cutter, "saveFolderPathAndroid"));
        }
    }
}
