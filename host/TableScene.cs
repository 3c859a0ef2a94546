using UnityEngine;
using UnityEngine.EventSystems;

// Scene 2, the Caravan table, as Unity's scene file would hold it. Cards are 1 x 1.4 units; the
// orthographic size 7 shows 24.9 x 14 units (51.4 pixels a unit). From the bottom up: the
// player's hand, the player's three caravans growing down from the middle line, the opponent's
// three growing up from it (turned half round, facing the other way), the opponent's hand at the
// top. The decks on the left; the discard pile and the opponent's picture and name on the right.
public static partial class Scenes
{
    static readonly Vector3 CardSize = new Vector3(1f, 1.4f, 0.02f);

    static void Table()
    {
        var cam = Cam("Main Camera", null);
        cam.gameObject.tag = "MainCamera";
        cam.orthographicSize = 7f;
        cam.gameObject.AddComponent<UIScreenCapture>();
        Go("EventSystem", null).AddComponent<EventSystem>();

        var game = Go("CaravanGame", null).AddComponent<CaravanGame>();
        Transform root = game.transform;
        CaravanCard prefab = TableCardPrefab();
        game.Player = TablePlayer("Player", root, game, prefab, -1f);
        game.Opponent = TablePlayer("Opponent", root, game, prefab, 1f);

        // Shown only while a card or a caravan is dragged (CardBin hides itself at Start).
        game.DiscardPile = Go("DiscardPile", root).AddComponent<CardBin>();
        TableSurface(game.DiscardPile.gameObject, "discard pile", new Vector3(10f, 0f, 0.5f), new Vector3(2f, 2.8f, 0.02f), Vector3.zero);

        game.OpponentPic = Go("OpponentPic", root);
        game.OpponentPic.AddComponent<MeshRenderer>().sharedMaterial = new Material("portrait");
        game.OpponentPic.transform.position = new Vector3(10f, 5.3f, 0f);
        game.OpponentName = TableText("OpponentName", root, new Vector3(10f, 4.1f, 0f), "");
        game.DefaultAvatar = new Texture2D(64, 64);
        game.DefaultAvatar.name = "DefaultAvatar";

        game.WaitingForOpponent = TableText("WaitingForOpponent", root, new Vector3(-8f, 0f, -1f), "Waiting for opponent...").gameObject;
        game.WinResult = TableText("WinResult", root, new Vector3(0f, 0f, -2f), "You win!").gameObject;
        game.LoseResult = TableText("LoseResult", root, new Vector3(0f, 0f, -2f), "You lose").gameObject;
        game.WaitingForOpponent.SetActive(false);
        game.WinResult.SetActive(false);
        game.LoseResult.SetActive(false);
    }

    // The card that decks deal: drawn, hit by taps and drags, dragged from hand and caravan. The
    // drop target is looked for every frame of a drag, so the one under the release point counts.
    static CaravanCard TableCardPrefab()
    {
        GameObject p = Engine.Prefab("CaravanCard");
        p.AddComponent<MeshRenderer>();
        p.AddComponent<BoxCollider>().size = CardSize;
        p.AddComponent<Draggable>().ChecksPerSecond = 100;
        return p.AddComponent<CaravanCard>();
    }

    // One side of the table; side is -1 for the player (below the middle line), 1 for the opponent.
    static CaravanPlayer TablePlayer(string name, Transform parent, CaravanGame game, CaravanCard prefab, float side)
    {
        var player = Go(name, parent).AddComponent<CaravanPlayer>();
        Transform root = player.transform;
        player.Game = game;

        var deck = Go(name + " Deck", root).AddComponent<CaravanDeck>();
        deck.Player = player;
        deck.CardPrefab = prefab;
        deck.transform.position = new Vector3(-10.5f, 5.2f * side, 0f);
        // The deck shows the back of its top card (a card turned round y).
        var top = Go(name + " TopCard", deck.transform);
        top.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        top.AddComponent<MeshRenderer>();
        deck.TopCard = top.AddComponent<Card>();
        deck.CountText = TableText(name + " DeckCount", deck.transform, new Vector3(-9.2f, 5.2f * side, 0f), "0");
        player.Deck = deck;

        // A flat fan, 1.1 units apart. The opponent's is turned round x: its arc bends the other
        // way and its cards show their backs until they are played.
        var hand = Go(name + " Hand", root).AddComponent<CaravanHand>();
        hand.Player = player;
        hand.CardSpacing = 1.1f;
        hand.HandRadius = 30f;
        hand.transform.position = new Vector3(0f, 5.6f * side, 0f);
        hand.transform.rotation = side < 0 ? Quaternion.identity : Quaternion.Euler(180f, 0f, 0f);
        player.Hand = hand;

        // Each caravan starts at the middle line and grows away from it, 0.8 units a card. Its
        // collider, behind the cards, covers the places of the first seven cards.
        player.Caravans = new CaravanStack[3];
        for (int i = 0; i < 3; i++)
        {
            var stack = Go(name + " Caravan" + (i + 1), root).AddComponent<CaravanStack>();
            stack.Player = player;
            stack.transform.position = new Vector3(4.5f * (i - 1), 0.9f * side, 0f);
            stack.transform.rotation = Quaternion.Euler(0f, 0f, side < 0 ? 0f : 180f);
            TableSurface(stack.gameObject, "caravan", stack.transform.position, new Vector3(1.2f, 4.8f, 0.02f), new Vector3(0f, -1.6f, 0.5f));
            stack.ScoreText = TableText(name + " Score" + (i + 1), root, new Vector3(4.5f * (i - 1) - 1.2f, 0.9f * side, 0f), "0");
            player.Caravans[i] = stack;
        }
        return player;
    }

    // A drop place: a renderer (tinted while a card hovers over it) and a collider.
    static void TableSurface(GameObject go, string look, Vector3 position, Vector3 size, Vector3 center)
    {
        go.transform.position = position;
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(look);
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
    }

    static TextMesh TableText(string name, Transform parent, Vector3 position, string text)
    {
        var t = Go(name, parent).AddComponent<TextMesh>();
        t.transform.position = position;
        t.text = text;
        t.fontSize = 24;
        return t;
    }
}
