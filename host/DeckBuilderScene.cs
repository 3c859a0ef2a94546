using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Scene 1, the deck builder, as Unity's scene file would hold it. The camera (orthographic size 4:
// 14.2 units across, the width DeckBuilder.GetXBoundry counts with) starts over the left end of
// the two rows; dragging scrolls it right along x, pinching zooms it.
public static partial class Scenes
{
    static void DeckBuilder()
    {
        var cam = Cam("Main Camera", null);
        cam.gameObject.tag = "MainCamera";
        cam.orthographicSize = 4f;
        cam.gameObject.AddComponent<UIScreenCapture>();
        // A pinch of 100 pixels zooms by one unit of orthographic size.
        cam.gameObject.AddComponent<PinchZoom>().orthoZoomSpeed = 0.01f;

        // The back key reaches DeckBuilderInput as the EventSystem's selected object.
        var events = Go("EventSystem", null).AddComponent<EventSystem>();
        var input = Go("DeckBuilderInput", null).AddComponent<DeckBuilderInput>();
        events.firstSelectedGameObject = input.gameObject;

        var db = Go("DeckBuilder", null).AddComponent<DeckBuilder>();
        // The cards fly from the left end of each row to their places 0.7 apart: face up in the
        // top row, face down in the bottom one; a selected card shows the other face.
        db.AllCardsPos = Go("AllCards", db.transform);
        db.AllCardsPos.transform.position = new Vector3(-6.4f, 1.3f, 0f);
        db.SelectedCardsPos = Go("SelectedCards", db.transform);
        db.SelectedCardsPos.transform.position = new Vector3(-6.4f, -1.3f, 0f);

        // Behind the cards (farther from the camera), wide enough for every scroll position.
        var scroll = Go("ScrollController", null).AddComponent<ScrollController>();
        scroll.deckBuilder = db;
        scroll.transform.position = new Vector3(20f, 0f, 1f);
        scroll.gameObject.AddComponent<BoxCollider>().size = new Vector3(120f, 40f, 0.1f);

        // The buttons and the total of selected cards.
        Transform ui = Cnv("DeckBuilderCanvas", null).transform;
        db.AllButton = Btn("SelectAll", ui, db.SelectAll);
        db.RandomButton = Btn("SelectRandom", ui, db.SelectRandom);
        db.NoneButton = Btn("SelectNone", ui, db.SelectNone);
        db.PlayButton = Btn("Play", ui, db.Play);
        Txt("SelectAll Label", db.AllButton.transform, "All");
        Txt("SelectRandom Label", db.RandomButton.transform, "Random");
        Txt("SelectNone Label", db.NoneButton.transform, "None");
        Txt("Play Label", db.PlayButton.transform, "Play");
        db.TotalText = Txt("Total", ui, "0");
    }
}
