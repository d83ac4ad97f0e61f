/*
 * Builds every project path from the name stored by Init; before Init runs, ProjectPath ends in a
 * bare "/". Story data is read and written as JSON text. Background and portrait images load from
 * their subfolders into new textures named after their files, and OpenFileAndSelectPic brings a
 * picked picture into a given folder and reports its file name.
 */
using System;
using System.IO;
using SimpleFileBrowser;
using UnityEngine;

namespace DRATEREX.Avg
{
    /// <summary>
    /// 项目资源：剧情数据与图片，都在 StreamingAssets/项目名 下
    /// </summary>
    public static class AssetUtil
    {
        private static string projectName;

        public static string ProjectFolderPath => Application.streamingAssetsPath;
        public static string ProjectPath => ProjectFolderPath + "/" + projectName;
        public static string BackgroundPath => ProjectPath + "/Background";
        public static string RolePath => ProjectPath + "/Role";
        private static string StoryDataPath => ProjectPath + "/StoryData.json";

        /// <summary>
        /// 设置当前项目，编辑器下创建项目的文件夹
        /// </summary>
        public static void Init(string _projectName, bool isPlayer = true)
        {
            projectName = _projectName;
            // Only the editor side creates the folders; CreateDirectory also creates missing
            // parents and does nothing for existing folders.
            if (!isPlayer)
            {
                Directory.CreateDirectory(BackgroundPath);
                Directory.CreateDirectory(RolePath);
            }
        }

        public static void LoadStoryData(out StoryData storyData)
        {
            // A missing file gives a new empty StoryData instead of an error.
            storyData = File.Exists(StoryDataPath) ? new StoryData(File.ReadAllText(StoryDataPath)) : new StoryData();
        }

        public static void SaveStoryData(StoryData storyData)
        {
            File.WriteAllText(StoryDataPath, storyData.ToJson());
            Debug.Log("保存:" + StoryDataPath);
        }

        public static Texture2D LoadBackground(string path)
        {
            return LoadTexture(BackgroundPath, path);
        }

        public static Texture2D LoadPortrait(string path)
        {
            return LoadTexture(RolePath, path);
        }

        private static Texture2D LoadTexture(string folder, string path)
        {
            // A null or empty path and a missing file both give null, so callers can pass
            // data?.path straight through.
            if (string.IsNullOrEmpty(path) || !File.Exists(folder + "/" + path))
            {
                return null;
            }
            return ReadTexture(folder + "/" + path);
        }

        private static Texture2D ReadTexture(string filePath)
        {
            // LoadImage replaces the 2×2 size with the image's own size; data it cannot decode
            // makes it return false, and the method then returns null.
            Texture2D texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(filePath)))
            {
                return null;
            }
            // The file name becomes the texture name, which the picker later uses as the file name
            // inside the folder.
            texture.name = Path.GetFileName(filePath);
            return texture;
        }

        /// <summary>
        /// 选择一张图片，文件夹外的图片会复制到文件夹里，回调(是否成功, 图片, 文件夹里的文件名)
        /// </summary>
        public static void OpenFileAndSelectPic(string folder, Action<bool, Texture2D, string> callback, string title)
        {
            FileBrowser.ShowLoadDialog((paths) =>
                {
                    // Only the first path is used; multi-selection is turned off in the call
                    // below.
                    Texture2D texture = ReadTexture(paths[0]);
                    if (texture == null)
                    {
                        Debug.LogError("不是图片:" + paths[0]);
                        callback(false, null, null);
                        return;
                    }
                    string target = Path.Combine(folder, texture.name);
                    // Comparing full paths skips copying a file onto itself when it was picked
                    // inside the folder. A file from elsewhere overwrites any file with the same
                    // name there: picking /pics/a.png replaces folder/a.png.
                    if (Path.GetFullPath(paths[0]) != Path.GetFullPath(target))
                    {
                        File.Copy(paths[0], target, true);
                    }
                    // The name is relative to the folder, as LoadBackground and LoadPortrait
                    // expect.
                    callback(true, texture, texture.name);
                },
                () => callback(false, null, null), FileBrowser.PickMode.Files, false, folder, null, title, "Select");
        }
    }
}
