/*
 * Prepares the room's marker board for an experiment: Constructor picks a board texture and, when
 * only the default texture exists, also fills a text overlay from the "Board" list in the main
 * base file. Start copies the first two fonts and the board text into statics, so the static
 * SetFont can switch the overlay font without an instance; the last instance to start wins.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UI.Elements;
using UnityEngine;
using Utilities;

namespace Default
{
    public class RoomSceneStart : MonoBehaviour
    {
        [SerializeField] private GameObject _markerBoard;
        [SerializeField] private TextMeshProUGUI tmpBoard;
        
        public static List<Board> BoardText { get; private set; } = new List<Board>();
        private Texture deskImage;
        public List<TMP_FontAsset> boardTextFonts;
        private static TMP_FontAsset firstFont;
        private static TMP_FontAsset secondFont;
        private static TextMeshProUGUI tmp;

        void Start()
        {
            firstFont = boardTextFonts[0];
            secondFont = boardTextFonts[1];
            tmp = tmpBoard;
        }
        
        public void Constructor(int experimentId)
        {
            SetImageTask(experimentId);
        }

        private void SetImageTask(int experimentId)
        {
            string localeCode = Localization.LocalizationSettings.SelectedLocale.Identifier.Code;
            // The locale folder, for example "MarkerBoardImgs_en", is tried first, and
            // Resources.Load returns null when nothing is found there, which triggers the
            // plain-folder fallback.
            string textureFile = $"MarkerBoardImgs_{localeCode}/txt_exp_" +
                                 $"{experimentId.ToInventoryNameId()}";
            string textureFileDefault = $"MarkerBoardImgs/txt_exp_" +
                                 $"{experimentId.ToInventoryNameId()}";
            deskImage = Resources.Load<Texture>(textureFile);

            if (deskImage == null)
            {
                deskImage = Resources.Load<Texture>(textureFileDefault);
                FileHandler.ReadTextFile(PathData.MainBase, out var mainBaseText, null);
                var mainBaseConfig = JObject.Parse(mainBaseText);
                BoardText = JsonConvert.DeserializeObject<List<Board>>(JArray.Parse(mainBaseConfig["Board"].ToString()).ToString());
                var value = BoardText.Where(a => a.id == experimentId)
                    .Select(b => b.name[0][Localization.LocalizationSettings.SelectedLocale.Identifier.Code]).FirstOrDefault();
                tmpBoard.gameObject.SetActive(true);
                tmpBoard.text = value;
            }

            // The texture goes on the board mesh's second material, even when both loads returned
            // null.
            _markerBoard.GetComponent<MeshRenderer>().materials[1].mainTexture = deskImage;
        }

        public static void SetFont(int value)
        {
            if (value == 3 || value == 2)
            {
                tmp.font = secondFont;
            }
            else
            {
                tmp.font = firstFont;
            }
        }
    }
}
