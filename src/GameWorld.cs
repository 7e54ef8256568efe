/*
 * Runs a seven-column solitaire table in Unity. It builds the dealer deck, deals it into seven row
 * decks, and turns card drags and clicks into moves that are checked, scored, recorded for undo
 * and replay, and animated. Card models report drags and clicks through this class's own CardDrag
 * and CardLBtnDown events to gameShape_CardDrag and gameShape_CardLBtnDown; InitWorld subscribes
 * those handlers and NextMissionWorld unsubscribes them. Update drives the start-up through
 * GameState: DealerInit reveals dealer cards one per frame, DealerCardSpread deals the table, and
 * dealer clicks work only once GameState is Start. After moves, CalculateDragableCards recomputes
 * which cards can be picked up and moves any completed run into an empty stack deck, while
 * Mission, Replay, TimeAttack and HighScore change dealing, placement, scoring and end bonuses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Vectrosity;

public class GameWorld : MonoBehaviour {
    /// <summary>
    /// Every CardModel made by GetCardShape is kept here, and lookups by Card scan it from the
    /// start. The reset methods walk it to stop coroutines and clear per-card flags.
    /// </summary>
    public List<CardModel> cardShapes = new List<CardModel>();
    public List<CardModel> CardShapes{
        get {
            return cardShapes;
        }
    }

    /// <summary>
    /// Holds the dealer, the seven row models and the four stack models as they are created.
    /// GetDeckShape searches it first and then falls back to JokerDeck, which is never added here.
    /// </summary>
    private List<DeckModel> deckShapes = new List<DeckModel>();
    public List<DeckModel> DeckShapes{
        get {
            return deckShapes;
        }
    }

    private Game game = new Game();
    public Game Game{
        get {
            return game;
        }
        set {
            game = value;
        }
    }

    /// <summary>
    /// Setting GamePause also pauses or resumes the game clock in timeUI, so timeUI must be
    /// assigned before the first set.
    /// </summary>
    private bool gamePause;
    public bool GamePause{
        get {
            return gamePause;
        }
        set {
            gamePause = value;
            if(gamePause){
                timeUI.ExitGameTime();
            }else{
                timeUI.ResumeGameTime();
            }
        }
    }

    /// <summary>
    /// OnMedalSubtraction latches this to true on the first move or dealer click, and InitWorld
    /// sets it true at once. NewGame and RetryGame set it back to false.
    /// </summary>
    public bool isMedalSubtraction = false;
    /// <summary>
    /// Card models report drags and clicks to cardShape_CardDrag and cardShape_CardLBtnDown, which
    /// raise these events again. InitWorld hooks the table handlers onto them.
    /// </summary>
    public event CardDragEventHandler CardDrag;
    public event CardLBtnDownEventHandler CardLBtnDown;

    /// <summary>
    /// The seven tableau columns. A column's position in this list is the index used by undo
    /// records, by the opening deal, and by replay data as that index plus one.
    /// </summary>
    public List<Deck> rowDecks;
    /// <summary>
    /// Stack decks that receive completed runs; the code reads only the first four entries.
    /// </summary>
    public List<DeckModel> stackDeckModelList;
    public DeckModel Dealer;
   /// <summary>
   /// Holds the joker card made by InitJokerCard. Its Deck is null before that call and after
   /// RemoveJokerCard.
   /// </summary>
   public DeckModel JokerDeck;
    public UIManager uiManager;
    public TimeUI timeUI;
    public UndoManager undoMgr;
    /// <summary>
    /// Each model created by GetCardShape subscribes to these two forwarders. They pass the card
    /// event on to whatever listens on this class's events.
    /// </summary>
    protected void cardShape_CardDrag(CardModel cardShape, DeckModel oldDeckShape, DeckModel newDeckShape){
        if(CardDrag != null)
            CardDrag(cardShape, oldDeckShape, newDeckShape);
    }

    protected void cardShape_CardLBtnDown(CardModel cardShape){
        if(CardLBtnDown != null)
            CardLBtnDown(cardShape);
    }

    /// <summary>
    /// Handles a drop of a card, together with every card above it, onto another deck, and only
    /// drops on a row deck are acted on. The order check is loose: the dragged number must be one
    /// below the target's top card, or the target must be empty, or either card must be a joker;
    /// color is not compared. Example: a 6 onto a 7 is accepted, while a 6 onto an 8 returns
    /// without any change.
    /// </summary>
    protected void gameShape_CardDrag(CardModel cardShape, DeckModel oldDeckShape, DeckModel newDeckShape){
        //rowDecks를 벗어나면 그냥 무시한다.
        if(oldDeckShape.Deck != newDeckShape.Deck && rowDecks.Contains(newDeckShape.Deck)){
            bool isCorrectOrder = false;
            if(newDeckShape.Deck.TopCard != null && cardShape.Card.Number + 1 == newDeckShape.Deck.TopCard.Number){
                isCorrectOrder = true;
            }
            if(newDeckShape.Deck.TopCard == null){
                isCorrectOrder = true;
            }else if(cardShape.Card.Rank == CardRank.Joker || newDeckShape.Deck.TopCard.Rank == CardRank.Joker) {
                isCorrectOrder = true;
            }
            
            if(!isCorrectOrder) {
                return;
            }
            //기본 턴 추가 이벤트 처리
            AddTurn();

            OnMedalSubtraction();
            //undo 저장
            int beforeIndex = rowDecks.IndexOf(oldDeckShape.Deck);
            // Undo identifies the source by its row index. A drag out of JokerDeck is stored as
            // -1, which UndoCardMove sends to UndoJokerCardMoveToDeck instead.
            if(JokerDeck == oldDeckShape)
                beforeIndex = -1;

            int rowIndex = rowDecks.IndexOf(newDeckShape.Deck);

            // Number of cards that move: the dragged card plus all cards above it. Example: 10
            // cards in the old deck with the dragged card at index 6 gives 10 - 6 = 4.
            int moveIndex = oldDeckShape.Deck.Cards.Count - oldDeckShape.Deck.Cards.IndexOf(cardShape.Card);


            // The index never advances. Each pass reassigns the card at i to the new deck, and the
            // loop only ends once the old deck's count is no longer above i.
            for(int i = oldDeckShape.Deck.Cards.IndexOf(cardShape.Card); i < oldDeckShape.Deck.Cards.Count; ) {
                oldDeckShape.Deck.Cards[i].Deck = newDeckShape.Deck;

            }
            //이동 시켰을 때 첫 번째 카드가 되는 경우 (생성되는 카드 이벤트)

            if(oldDeckShape != JokerDeck && oldDeckShape.Deck.Cards.Count == 0){
                oldDeckShape.gameObject.collider.enabled = true;

            }
             
            // The target now holds cards, so its childModelObj and collider are switched off.
            newDeckShape.childModelObj.gameObject.SetActive(false);
            newDeckShape.gameObject.collider.enabled = false;

            //완성 여부를 체크한다.
            bool rightOrder = true;
            // rightCount becomes the length of the in-order run at the target's top. Counting
            // stops after the first card whose lower neighbour is face-down or fails
            // IsDropLeagueRule, but that card is still counted. Example: from the top, 4, 5, 6
            // over a face-down card gives 3.
            int rightCount = 0;
            for(int i = newDeckShape.Deck.Cards.Count - 1; i >= 0; i--) {
                if(rightOrder) {
                    if(i != 0){
                        if(!newDeckShape.Deck.Cards[i - 1].Visible || !IsDropLeagueRule(newDeckShape.Deck.Cards[i], newDeckShape.Deck.Cards[i - 1])){
                            rightOrder = false;
                        }
                    }
                    rightCount++;
                }else {
                    break;
                }
            }

            // A run of 13 counts as a completed build; Mission also accepts its initial card
            // count. The cards themselves are moved to a stack later, when CalculateDragableCards
            // runs after the animation.
            bool success = false;
            if(GameMgr.self.gameType == GameType.Mission) {
                if(rightCount == 13 || rightCount == MissionManager.Instance.GetInitCardCount()) {
                    success = true;
                }
            }else if(rightCount == 13){
                success = true;
            }
            
            if(success) {
                // A completed build is recorded with the dragged card's number and both row
                // indexes. UndoCardBuild uses these to split the stack back onto the two rows.
                int cardIndex = cardShape.Card.Number;
                int firstDeckIndex = rowDecks.IndexOf(oldDeckShape.Deck);
                int secondDeckIndex = rowDecks.IndexOf(newDeckShape.Deck);
                undoMgr.AddUndoCardBuild(cardIndex, firstDeckIndex, secondDeckIndex);
            }else {
                // The landing sound depends on the card now directly below the dropped one: Score
                // first decides whether they match by color, then by suit. A joker has its own
                // sound, and a card landing at the bottom of a row gets the plain landing sound.
                int deckCardIndex = newDeckShape.Deck.Cards.IndexOf(cardShape.Card);
                if(cardShape.Card.Rank == CardRank.Joker){
                    SoundManager.Instance.PlayAudioClip(SoundType.JokerCardLading);
                }else if(deckCardIndex != 0){
                    if(Score.self.IsAddScoreByColor(cardShape.Card, newDeckShape.Deck.Cards[deckCardIndex - 1])){
                        if(Score.self.IsAddScoreBySuit(cardShape.Card, newDeckShape.Deck.Cards[deckCardIndex - 1])){
                            SoundManager.Instance.PlayAudioClip(SoundType.Card_Pattern_Landing);
                        }else{
                            newDeckShape.PlaySound(SoundType.SuitOrColorLanding);
                        }
                    }else{
                        newDeckShape.PlaySound(SoundType.Landing);
                    }
                }else{
                    newDeckShape.PlaySound(SoundType.Landing);
                }
                undoMgr.AddUndoCardMove(beforeIndex, rowIndex, moveIndex);
            }

            // Suit values are shifted down by one, so suit value 1 selects Bling_Heart2 itself and
            // each higher suit selects the effect type that follows it.
            int suitIndex = (int)cardShape.Card.Suit - 1;
            EffectManager.GetInstance().PlayEffect(EffectType.Bling_Heart2 + suitIndex, newDeckShape.GetCardPosition(cardShape.Card));
            // Sends the moved cards to their slots. The coroutine calls CalculateDragableCards
            // only after the top card stops moving, which is when completed runs are stacked.
            StartCoroutine(CorrentCardBeforeEvent(cardShape, newDeckShape));

            // In Mission with hints showing, the old hint is removed and a new one is computed for
            // the changed table. Card opens and dealer clicks do the same.
            if(GameMgr.self.gameType == GameType.Mission && MissionManager.Instance.Mission.IsHintVisible()){
                DestroyHintLine();
                OnHintBtnClick();
            }
                
        }
    }

    /// <summary>
    /// True for any card still in the dealer deck and for a face-down card lying on top of its
    /// deck. These are the same two cases gameShape_CardLBtnDown acts on.
    /// </summary>
    public bool IsCardLBtnDown(Card card){
        if(card.Deck == Dealer.Deck){
            return true;
        }else if(!card.Visible && card.Deck.TopCard == card){
            return true;
        }
        return false;
    }

    /// <summary>
    /// Handles a click. A card in the dealer deck deals one new card to each row, and a face-down
    /// top card is turned over; any other click does nothing.
    /// </summary>
    protected void gameShape_CardLBtnDown(CardModel cardModel){
        Card card = cardModel.Card;

        if(card.Deck == Dealer.Deck){
            // OnMedalSubtraction runs even when the deal is then refused. The deal itself needs
            // GameState Start and no dealer or row card still in RowDeckMove.
            OnMedalSubtraction();
            if(GameState != GameState.Start)
                return;
            for(int i = 0; i < Dealer.Deck.Cards.Count; i++) {
                if(GetCardShape(Dealer.Deck.Cards[i]).State == CardModel.CardState.RowDeckMove)
                    return;
            }

            for(int i = 0; i < rowDecks.Count; i++) {
                for(int j = 0; j < rowDecks[i].Cards.Count; j++) {
                    if(GetCardShape(rowDecks[i].Cards[j]).State == CardModel.CardState.RowDeckMove)
                        return;
                }
            }
            // Emptying the number list restarts the check that keeps the cards of this deal from
            // repeating numbers (see CheckEasyModeSpread).
            rowDeckTopCardNumber.Clear();
            float delayTime = 0f;
            int dealtCount = 0;
            // Deals one card to each of the seven rows, 0.05 seconds apart, and stops early when
            // the dealer runs out. Example: with 3 dealer cards left, rows 0 to 2 get one each and
            // dealtCount ends at 3.
            for(int i = 0; i < 7; i++) {

                // The old top card is disabled before the new card covers it; the new top is then
                // shown, enabled and made draggable.
                if(rowDecks[i].TopCard != null)
                    rowDecks[i].TopCard.Enabled = false;
                CheckEasyModeSpread();
                Dealer.Deck.DrawSpread(rowDecks[i], delayTime);
                dealtCount++;
                delayTime += 0.05f;

                rowDecks[i].TopCard.Visible = true;
                rowDecks[i].TopCard.Enabled = true;
                rowDecks[i].TopCard.IsDragable = true;

                GetDeckShape(rowDecks[i]).childModelObj.SetActive(false);
                GetDeckShape(rowDecks[i]).gameObject.collider.enabled = false;
                if(GetDeckShape(rowDecks[i]).CardPosReadjust()){
                    GetDeckShape(rowDecks[i]).DeckCardsPosReadjust();
                }
                if(Dealer.Deck.Cards.Count == 0)
                    break;
                // The new top card's number joins the list checked before the next row's draw.
                // This step is skipped once the dealer is empty, since no further draw follows.
                AddEasyModeSpread(rowDecks[i].TopCard);
                
            }

            // The dealer's new top card is enabled again after the deal.
            if(Dealer.Deck.TopCard != null)
                Dealer.Deck.TopCard.Enabled = true;
            CalculateDragableCards();
            // The undo records how many columns received a card, and UndoDealerClick returns
            // cards from that many columns.
            undoMgr.AddUndoDealerClick(dealtCount);
            uiManager.PlayDealerCardCount(uiManager.GetDealarCardCount(), Dealer.Deck.Cards.Count, 0.2f);

            SoundManager.Instance.PlayAudioClip(SoundType.DealerClick);
            //리플레이 데이터 저장
            ReplayMode.GetInstance().AddDealerClickIndex();

            if(GameMgr.self.gameType == GameType.Mission && MissionManager.Instance.Mission.IsHintVisible()){
                DestroyHintLine();
                OnHintBtnClick();
            }
            
        }else if(!card.Visible && card.Deck.TopCard == card){
            // A face-down card may be replaced before it is revealed. This needs IsSwap set
            // (NewWorld sets it, RetryWorld clears it), a card not being reopened after an undo,
            // and a card that is not the chance card. SwapCard can change card through ref, so the
            // model is looked up again.
            if(!card.IsUndoCard && card.IsSwap) {
                if(!GetCardShape(card).IsChanceCard())
                    SwapCard(ref card);
            }
            cardModel = GetCardShape(card);

            card.Visible = true;
            card.Enabled = true;
            card.IsDragable = true;

            // Aces score 1500, or 3000 for a spade ace in HighScore, times
            // GetTimeAttackComboCount. Example: with the gauge idle the multiplier is 1, giving
            // 1500; just after StartComboGauge first runs it is 2, giving 3000.
            if(card.Rank == CardRank.Ace) {
                bool isSpecialMode = false;
                int givePoint = 1500;
                if(GameMgr.self.gameType == GameType.HighScore && card.Suit == CardSuit.Spades){
                    isSpecialMode = true;
                    givePoint = 3000;
                }

                SoundManager.Instance.PlayAudioClip(SoundType.CardAceOpen);
                // A card reopened after an undo gives no points, so undoing and reopening cannot
                // score a second time.
                if(!card.IsUndoCard){
                    Score.self.PlayACardScore(givePoint * GetTimeAttackComboCount(), cardModel.MyTransform.position);
                    if(isSpecialMode){
                        Vector3 pos = cardModel.MyTransform.position;
                        pos.y += 0.5f;
                        EffectManager.GetInstance().PlayEffect(EffectType.Ace_CardTurn, pos);
                        uiManager.PlayAceCardOpenEvent(card.Suit, givePoint);
                    }
                }
            }
            else {
                // Other cards score 300, with the combo multiplier passed to PlayScore separately
                // and the score shown at the card's viewport position.
                cardModel.PlaySound(SoundType.CardOpen);
                if(!card.IsUndoCard){
                    Camera tempCamera = NGUITools.FindCameraForLayer(cardModel.gameObject.layer);
                    Score.self.PlayScore(true, 300, GetTimeAttackComboCount(), tempCamera.WorldToViewportPoint(cardModel.MyTransform.position));
                }
                EffectManager.GetInstance().PlayEffect(EffectType.CardOpen_Effect, cardModel.MyTransform.position);
            }

            

            //undo 저장
            undoMgr.AddUndoVisibleClick(rowDecks.IndexOf(card.Deck));

            //리플레이 데이터 저장
            ReplayMode.GetInstance().AddCardOpenIndex(card.Deck.Index);

            if(GameMgr.self.gameType == GameType.Mission && MissionManager.Instance.Mission.IsHintVisible()){
                DestroyHintLine();
                OnHintBtnClick();
            }
        }
    }

    /// <summary>
    /// Sets each card from the dropped one up to the top moving toward its slot in the new deck
    /// with a -180 degree turn, then yields one frame. After that it polls every frame until the
    /// top card leaves Move state, and only then recomputes draggable cards and completed runs.
    /// </summary>
    private IEnumerator CorrentCardBeforeEvent(CardModel cardShape, DeckModel newDeckShape){
        int position = newDeckShape.Deck.Cards.IndexOf(cardShape.Card);

        while(position < newDeckShape.Deck.Cards.Count) {
            CardModel newCardModel = GetCardShape(newDeckShape.Deck.Cards[position]);
            Vector3 cardMovePos = newDeckShape.GetCardPosition(newDeckShape.Deck.Cards[position]);
            newCardModel.moveProperty.Init(cardMovePos);
            newCardModel.moveProperty.InitYAngle(-180f);
            newCardModel.State = CardModel.CardState.Move;

            position++;
        }

        yield return null;

        CardModel topCardShape = GetCardShape(newDeckShape.Deck.TopCard);
        while(topCardShape.State == CardModel.CardState.Move) {
            yield return null;
        }
        CalculateDragableCards();
    }


    /// <summary>
    /// Works through each of the seven rows in turn. It walks from the top card down, keeping the
    /// unbroken run at the top enabled and disabling every card beneath the first break. It then
    /// measures whether that run is a full build and moves it to a stack deck if so. IsDragable is
    /// changed only for face-up cards, apart from the joker cases below.
    /// </summary>
    protected void CalculateDragableCards() {

        GameType gameType = GameMgr.self.gameType;
        for(int i = 0; i < 7; i++) {
            bool rightOrder = true;
            bool hasJokerInPile = false;
		    for (int j = rowDecks[i].Cards.Count - 1; j >= 0; j--){
		        rowDecks[i].Cards[j].Enabled = rightOrder;

                if(rowDecks[i].Cards[j].Visible){
                    rowDecks[i].Cards[j].IsDragable = rightOrder;
                }

                if(rightOrder){
                    // Once a joker is seen in the run, the neighbour check further down is skipped
                    // for the rest of this row. A card directly under a joker is judged against
                    // the card above the joker with a gap of two; if the joker is the top card,
                    // the card under it is disabled. Example: an 8 under a joker with a 6 on top
                    // passes in TimeAttack, since 6 + 2 = 8.
                    if(rowDecks[i].Cards[j].Rank == CardRank.Joker){
                        hasJokerInPile = true;

                    }else if(j + 1 < rowDecks[i].Cards.Count){
                        if(rowDecks[i].Cards[j + 1].Rank == CardRank.Joker){
                            hasJokerInPile = true;
                            if(j + 2 >= rowDecks[i].Cards.Count){
                                rightOrder = false;
                                rowDecks[i].Cards[j].Enabled = rightOrder;
                                rowDecks[i].Cards[j].IsDragable = rightOrder;
                            }else{
                                if(IsWrongPlacementByJokerDeck(rowDecks[i].Cards[j + 2], rowDecks[i].Cards[j])){
                                    rightOrder = false;
                                }else{
                                    rightOrder = true;
                                }
                                rowDecks[i].Cards[j].Enabled = rightOrder;
                                rowDecks[i].Cards[j].IsDragable = rightOrder;
                            }
                        }else{
                            // Without a joker above, card j is re-judged against the card directly
                            // above it by the mode's placement rule.
                            if(IsWrongPlacement(rowDecks[i].Cards[j + 1], rowDecks[i].Cards[j])){
                                rightOrder = false;
                            }else{
                                rightOrder = true;
                            }
                            rowDecks[i].Cards[j].Enabled = rightOrder;
                            rowDecks[i].Cards[j].IsDragable = rightOrder;
                        }

                    }
                    
                    // This look-ahead is what normally ends the run. A face-down or misplaced card
                    // below j turns rightOrder off, so every card from j - 1 down is disabled.
                    if(!hasJokerInPile){ 
                        if(j != 0) {
                            if(!rowDecks[i].Cards[j - 1].Visible || IsWrongPlacement(rowDecks[i].Cards[j], rowDecks[i].Cards[j - 1])){
                                rightOrder = false;
                            }
                        }
                    }
                }
		    }
            //노 조커카드 체크
            int rightCount = 0;
            // Counts the completed build from the top down, capped at 13. A row counts past one
            // card only when its top card is a joker or an ace, the low end of a descending run. A
            // joker counts when the cards on each side of it differ by two, and a joker lying on a
            // deuce restarts the count at 1.
            for(int j = rowDecks[i].Cards.Count - 1; j >= 0; j--) {
                if(rightCount >= 13)
                    break;
                rightCount++;
                if(rowDecks[i].TopCard.Rank != CardRank.Joker && rowDecks[i].TopCard.Rank != CardRank.Ace){
                    break;
                }
                if(j != 0){
                    if(!rowDecks[i].Cards[j - 1].Visible){
                        break;
                    }else if(rowDecks[i].Cards[j].Rank == CardRank.Joker){
                        if(rowDecks[i].Cards[j - 1].Rank == CardRank.Deuce){
                            rightCount = 1;
                        }                        
                        if(j < rowDecks[i].Cards.Count - 1 && rowDecks[i].Cards[j + 1].Number + 2 != rowDecks[i].Cards[j - 1].Number){
                            break;
                        }
                    }else if(rowDecks[i].Cards[j - 1].Rank != CardRank.Joker && 
                        rowDecks[i].Cards[j].Number + 1 != rowDecks[i].Cards[j - 1].Number){
                        
                        break;
                    }
                }
            }
            // Under the MOVE mission rule, nothing completes while the row at the rule's target
            // count is empty. Mission also accepts its own correct count in place of 13.
            if(gameType == GameType.Mission) {
                if(MissionManager.Instance.GetMissionRule() == MissionRule.MOVE) {
                    int targetCount = MissionManager.Instance.GetMissionRuleTargetCount();
                    //타겟이 비어 있을 때
                    if(rowDecks[targetCount].Cards.Count <= 0) {
                        rightCount = 0;
                    }
                }

                if(rightCount == 13 || rightCount == MissionManager.Instance.GetCorrectCount()) {
                    CorrentCardEventInMission(i, rightCount, MissionManager.Instance.GetMissionSuccessStackCount());
                    // After a run is moved out, i is stepped back so the same row is measured
                    // again with its new top card.
                    i--;
                }
            }else if(rightCount == 13){
                CorrentCardEvent(i);
                i--;
            }
            
		}
    }

    /// <summary>
    /// Moves the top 13 cards of the row into the first empty stack deck and locks them. Filling
    /// the fourth stack ends the game: the clock stops and the joker card UI is disabled. Every
    /// completed build clears the whole undo list.
    /// </summary>
    private void CorrentCardEvent(int index) {
        for(int i = 0; i < 4; i++) {
            if(stackDeckModelList[i].Deck.Cards.Count == 0) {
                rowDecks[index].Draw(stackDeckModelList[i].Deck, 13);
                stackDeckModelList[i].Deck.EnableAllCards(false);
                stackDeckModelList[i].Deck.MakeAllCardsDragable(false);
                stackDeckModelList[i].State = DeckModel.DeckState.Stack;
                if(i == 3){
                    stackDeckModelList[i].EndStack = true;
                    EndTime();
                    uiManager.EnableJokerCard(false);
                }
                
                
                undoMgr.ResetUndoList();
                break;
            }
        }
    }

    public void RowDecksPosReadjust(){
        rowDecks.ForEach(delegate(Deck obj) {
            if(GetDeckShape(obj).CardPosReadjust()){
                GetDeckShape(obj).DeckCardsPosReadjust();
            }
        });
    }

    /// <summary>
    /// Plays a sound by the stack's position: index 0 plays SoundType.Club and each later stack
    /// plays the next sound value. A model not among the first four plays nothing.
    /// </summary>
    public void PlayNormalSuitSound(DeckModel stackDeckModel){
        for(int i = 0; i < 4; i++){
            if(stackDeckModelList[i] == stackDeckModel){
                SoundManager.Instance.PlayAudioClip(SoundType.Club + i);
                return;
            }
        }
    }

    /// <summary>
    /// Loose order rule used for drops and completion checks: card1 must be one lower than card2,
    /// or either card is a joker; suit and color are ignored. Example: a 9 as card1 on a 10 passes.
    /// </summary>
    public bool IsDropLeagueRule(Card card1, Card card2){
        if(card1.Number + 1 == card2.Number){
            return true;
        }else if(card1.Rank == CardRank.Joker || card2.Rank == CardRank.Joker) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// TimeAttack, Mission and Replay (which stacks the runs its game stacked, whatever their
    /// colors) need only the number to be one lower. Other modes also need the same color. A joker
    /// on either side is never wrong.
    /// </summary>
    public bool IsWrongPlacement(Card card1, Card card2){
		if(GameMgr.self.gameType == GameType.TimeAttack || GameMgr.self.gameType == GameType.Mission || GameMgr.self.gameType == GameType.Replay){
			if(card1.Number + 1 == card2.Number){
    			return false;
    		}
		}else{
			if(card1.Number + 1 == card2.Number && card1.Color == card2.Color){
    			return false;
    		}
		}
		
		if(card1.Rank == CardRank.Joker || card2.Rank == CardRank.Joker) {
            return false;
        }

        return true;
	}
	
    /// <summary>
    /// Joker-gap rule: card1 must be two lower than card2, and outside TimeAttack also the same
    /// color. Unlike IsWrongPlacement, a joker gets no exemption, and Mission and Replay still
    /// compare color. Example: a 5 over a 7 of the other color is wrong everywhere except
    /// TimeAttack.
    /// </summary>
    public bool IsWrongPlacementByJokerDeck(Card card1, Card card2){
				
		if(GameMgr.self.gameType == GameType.TimeAttack){
			if(card1.Number + 2 == card2.Number){
    			return false;
    		}
		}else{
			if(card1.Number + 2 == card2.Number && card1.Color == card2.Color){
    			return false;
    		}
		}
		
		return true;
	}

    /// <summary>
    /// True when card1 is one lower than card2 and the two share a suit or a color.
    /// </summary>
    public bool IsHighLight(Card card1, Card card2){
        if(card1.Number + 1 == card2.Number){
            if(card1.Suit == card2.Suit || card1.Color == card2.Color){
                return true;
            }
        }

        return false;
    }

    public CardModel cardPrefab;

	/// <summary>
	/// Returns the model for a card, instantiating it from cardPrefab on the first request and
	/// subscribing its events to this class. Each lookup scans the whole list.
	/// </summary>
	public CardModel GetCardShape(Card card){
		for(int i = 0; i < CardShapes.Count; i++){
			if(CardShapes[i].Card == card){
				return CardShapes[i];
			}
		}
		
		CardModel shape = Instantiate(cardPrefab) as CardModel;
		shape.Card = card;
		CardShapes.Add(shape);
		
		shape.CardDrag += new CardDragEventHandler(cardShape_CardDrag);
		shape.CardLBtnDown += new CardLBtnDownEventHandler(cardShape_CardLBtnDown);
		
		return shape;
	}
	
	/// <summary>
	/// Finds the model whose Deck is the given deck, first in DeckShapes and then JokerDeck. Any
	/// other deck, such as one not yet registered, gives null.
	/// </summary>
	public DeckModel GetDeckShape(Deck deck){
		for(int i = 0; i < DeckShapes.Count; i++){
			if(DeckShapes[i].Deck == deck){
				return DeckShapes[i];
			}
		}
        if(JokerDeck.Deck == deck){
            return JokerDeck;
        }
		return null;
	}

    /// <summary>
    /// True when the deck belongs to one of the first four stack models.
    /// </summary>
    public bool IsStackDeckShape(Deck deck){
        for(int i = 0; i < 4; i++){
            if(stackDeckModelList[i].Deck == deck){
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Drives Update and gates dealer clicks. The states run Ready, DealerInit, DealerCardSpread,
    /// DealerSetEnd, and then Start once TimeAttackTimeStart runs.
    /// </summary>
    public GameState GameState { get; set; }

	/// <summary>
	/// Mission skips InitWorld here; every other mode, Replay included, runs it.
	/// </summary>
	private void Start () {
        if(GameMgr.self.gameType == GameType.Replay) {
            InitWorld();
        } else if(GameMgr.self.gameType == GameType.Mission) {
        } else {
            InitWorld();
        }
    }

    

	/// <summary>
	/// Resets score, undo, the mission clock, combo and chance card, and stops card coroutines. It
	/// then tears the table down through NextMissionWorld, which destroys the card models.
	/// </summary>
	public void NextMissionGame(){
        Score.self.InitScore();
        undoMgr.ResetUndoList();
        timeUI.MissionTimeReset();
        StopComboGauge();

        ResetChanceCard();
        cardShapes.ForEach(delegate(CardModel cardObj) {
            cardObj.StopAllCoroutines();
        });
        EmodeManager.GetInstance().InitEMode();
        NextMissionWorld();

    }
	
    /// <summary>
    /// Resets per-game state the same way RetryGame does, then deals a freshly shuffled deck
    /// through NewWorld instead of repeating the last deal. Card coroutines are stopped and states
    /// set to Stop before the cards are gathered back into the dealer.
    /// </summary>
    public void NewGame(){
        Score.self.InitScore();
        undoMgr.ResetUndoList();
        timeUI.GameTimeReset();
        StopComboGauge();
        ResetChanceCard();
        cardShapes.ForEach(delegate(CardModel cardObj) {
            cardObj.StopAllCoroutines();
            cardObj.State = CardModel.CardState.Stop;
        });

        isMedalSubtraction = false;
        EmodeManager.GetInstance().InitEMode();
        NewWorld();
	}
    
	public void RetryGame(){
        Score.self.InitScore();
        undoMgr.ResetUndoList();
        timeUI.GameTimeReset();
        StopComboGauge();
        ResetChanceCard();
        cardShapes.ForEach(delegate(CardModel cardObj) {
            cardObj.StopAllCoroutines();
            cardObj.State = CardModel.CardState.Stop;
        });

        isMedalSubtraction = false;
        EmodeManager.GetInstance().InitEMode();
        RetryWorld();
    }
    

	/// <summary>
	/// Gathers every card back into the dealer, removes jokers and clears per-card flags. It then
	/// reorders the dealer to the recorded dealerCardList so the previous deal is repeated. IsSwap
	/// is cleared, so no card is swapped during this retry, and the recorded list is left as it is.
	/// </summary>
	public void RetryWorld(){
        RemoveJokerCard();
        
        foreach(Deck deck in rowDecks) {
            deck.Draw(Dealer.Deck, deck.Cards.Count);
            GetDeckShape(deck).childModelObj.SetActive(false);
            GetDeckShape(deck).gameObject.collider.enabled = false;
        }
        foreach(DeckModel deckModel in stackDeckModelList){
            deckModel.Deck.Draw(Dealer.Deck, deckModel.Deck.Cards.Count);
        }
        foreach(CardModel cardShape in CardShapes) {
            cardShape.CardCloseRotate();
            cardShape.Card.IsTimeStartCard = false;
            cardShape.Card.IsUndoCard = false;
            cardShape.Card.IsSwap = false;
            cardShape.SetChanceCard(false);
        }
        
        for(int i = 0; i < ReplayMode.GetInstance().dealerCardList.Count; i++) {
            int cardIndex = ReplayMode.GetInstance().dealerCardList[i];
            // Card codes run thirteen per suit: suit = (code - 1) / 13 + 1 and rank = code % 13,
            // with 0 read as 13. Example: 14 gives suit 2 and rank 1; 26 gives suit 2 and rank 13.
            CardSuit suit = (CardSuit)((cardIndex - 1) / 13 + 1);
            CardRank rank = (CardRank)((cardIndex % 13 == 0) ? 13 : cardIndex % 13);

            // Each recorded card is found in the dealer and moved to index i, in recording order.
            Card dealCard = Dealer.FindCardToTail(suit, rank);
            dealCard.MoveToIndex(i);
        }


        // The combo suit restarts at SuitCount, which matches none of the suits
        // PlayAllComboSuitSound compares against.
        comboSuit = CardSuit.SuitCount;
        isCombo = false;
        GameState = GameState.Ready;
        
        m_dealerInitIndex = 0;

        SoundManager.Instance.PlayMusic(MusicType.MainGame);
        // The dealer is hidden and not drawn, so DealerInit can reveal it card by card; setting
        // GameState to DealerInit hands control to Update.
        Dealer.Deck.HideAllCards();
        Dealer.Deck.EnableAllCards(false);
        Dealer.Deck.MakeAllCardsDragable(false);
        Dealer.Deck.Enabled = false;
        Dealer.UpdateCardShapes();
        Dealer.Deck.DrawEnableAllCards(false);
        GameState = GameState.DealerInit;
        uiManager.PlayDealerCardCount(0, Dealer.Deck.Cards.Count, 0.2f);
        uiManager.InitMedalStarSprite();
    }

    /// <summary>
    /// Works like RetryWorld but shuffles the gathered cards and starts a new replay recording with
    /// the shuffled order. IsSwap is set on every card, so face-down cards may be swapped when they
    /// are turned over.
    /// </summary>
    public void NewWorld() {
        RemoveJokerCard();
        ReplayMode.GetInstance().ResetReplay();
        rowDecks.ForEach(delegate(Deck deck) {
            //디알은 바로 처리
            deck.Draw(Dealer.Deck, deck.Cards.Count);
            GetDeckShape(deck).childModelObj.SetActive(false);
            GetDeckShape(deck).gameObject.collider.enabled = false;
        });
        stackDeckModelList.ForEach(delegate(DeckModel deckModel) {
            deckModel.Deck.Draw(Dealer.Deck, deckModel.Deck.Cards.Count);
        });
        CardShapes.ForEach(delegate(CardModel cardModel) {
            cardModel.CardCloseRotate();
            cardModel.Card.IsTimeStartCard = false;
            cardModel.Card.IsUndoCard = false;
            cardModel.Card.IsSwap = true;
            cardModel.SetChanceCard(false);
        });

        comboSuit = CardSuit.SuitCount;
        isCombo = false;
        GameState = GameState.Ready;
        m_dealerInitIndex = 0;
		if(GameMgr.self.gameType != GameType.Mission){
			SoundManager.Instance.PlayMusic(MusicType.MainGame);
		}else{
			SoundManager.Instance.PlayMusic(MusicType.Mission);
		}
        

        Dealer.Deck.Shuffle(3);
        Dealer.Deck.HideAllCards();
        Dealer.Deck.EnableAllCards(false);
        Dealer.Deck.MakeAllCardsDragable(false);
        Dealer.Deck.Enabled = false;
        Dealer.UpdateCardShapes();
        Dealer.Deck.DrawEnableAllCards(false);
        GameState = GameState.DealerInit;
        uiManager.PlayDealerCardCount(0, Dealer.Deck.Cards.Count, 0.2f);
        uiManager.InitMedalStarSprite();
        // Recorded after the shuffle, so RetryWorld starts from this exact order.
        Dealer.Deck.Cards.ForEach(delegate(Card card) {
            ReplayMode.GetInstance().AddDealerCardIndex(card);
        });
    }

    /// <summary>
    /// Empties every deck without returning the cards, destroys all card models and sets
    /// Dealer.Deck to null, so the next InitDealer builds a new deck. It also removes the table
    /// handlers; InitWorld adds them again, and each InitWorld call adds another subscription, so
    /// the two calls are kept paired.
    /// </summary>
    public void NextMissionWorld() {
        RemoveJokerCard();
        ReplayMode.GetInstance().ResetReplay();
        rowDecks.ForEach(delegate(Deck deck) {
            //디알은 바로 처리
            deck.Cards.Clear();
            GetDeckShape(deck).childModelObj.SetActive(false);
            GetDeckShape(deck).gameObject.collider.enabled = false;
        });
        stackDeckModelList.ForEach(delegate(DeckModel deckModel) {
            deckModel.Deck.Cards.Clear();

        });
        //CardShape 삭제
        CardShapes.ForEach(delegate(CardModel cardObj) {
            Destroy(cardObj);
            DestroyObject(cardObj.gameObject);
        });
        CardShapes.Clear();

        Dealer.Deck.Cards.Clear();
        Dealer.Deck = null;

        CardDrag -= new CardDragEventHandler(gameShape_CardDrag);
        CardLBtnDown -= new CardLBtnDownEventHandler(gameShape_CardLBtnDown);
    }

	public void ExitWorld(){
	}

    /// <summary>
    /// Starts a session: resets combo and state, picks the music, builds the dealer (from replay
    /// data in Replay mode) and subscribes the table handlers. Both dealer builders return early if
    /// Dealer.Deck already exists.
    /// </summary>
    public void InitWorld(){
        //최초 시작 시에만 Undo 금지
        isMedalSubtraction = true;
        comboSuit = CardSuit.SuitCount;
        isCombo = false;
        GameState = GameState.Ready;
        m_dealerInitIndex = 0;
		if(GameMgr.self.gameType != GameType.Mission){
			SoundManager.Instance.PlayMusic(MusicType.MainGame);
		}else{
			SoundManager.Instance.PlayMusic(MusicType.Mission);
		}
        

        if(GameMgr.self.gameType != GameType.Replay){
            InitDealer();
        }else{
            InitDealerToReplayMode();
        }

        CardDrag += new CardDragEventHandler(gameShape_CardDrag);
        CardLBtnDown += new CardLBtnDownEventHandler(gameShape_CardLBtnDown);
        
    }

    /// <summary>
    /// Builds the dealer deck once. Mission uses per-suit counts from MissionManager, the Match
    /// subtype rebuilds the recorded order without shuffling, and other modes build one deck with a
    /// TimeAttack flag and shuffle it. The dealer gets Index 0, apart from rows numbered 1 to 7,
    /// and its order is then recorded for replay.
    /// </summary>
    private void InitDealer(){
        if(Dealer.Deck != null)
            return;
        Dealer.HideCardSpacerX = 0.002f;
        Dealer.CardSpacerY = 0.001f;
        Dealer.HideCardSpacerZ = -0.002f;
		//퀘스트 미션
		if(GameMgr.self.gameType == GameType.Mission){
			Dealer.Deck = new Deck(MissionManager.Instance.GetInitCountBySuit(CardSuit.Spades), 
                                   MissionManager.Instance.GetInitCountBySuit(CardSuit.Hearts), 
                                   MissionManager.Instance.GetInitCountBySuit(CardSuit.Diamonds), 
                                   MissionManager.Instance.GetInitCountBySuit(CardSuit.Clovers), this.Game);
            Dealer.Deck.Shuffle(3);
		//매칭 모드  
        } else if(GameMgr.self.gameSubType == GameSubType.Match) {
            Dealer.Deck = new Deck(this.Game);
            ReplayDataInfo info = ReplayMode.GetInstance().replayDataInfo;
            foreach(int cardIndex in info.replayData[(int)ReplayMode.ReplayDataType.DealerCardList]) {
                CardSuit suit = (CardSuit)((cardIndex - 1) / 13 + 1);
                CardRank rank = (CardRank)((cardIndex % 13 == 0) ? 13 : cardIndex % 13);

                Dealer.Deck.Cards.Add(new Card(rank, suit, Dealer.Deck));
            }
            Dealer.UpdateCardShapes();

            //일반 모드
        } else{
            bool isTimeAttack = (GameMgr.self.gameType == GameType.TimeAttack) ? true : false;
            Dealer.Deck = new Deck(1, this.Game, isTimeAttack);
            Dealer.Deck.Shuffle(3);
        }
        uiManager.InitMedalStarSprite();
        Dealer.Deck.Index = 0;
        Dealer.Deck.EnableAllCards(false);
        Dealer.Deck.MakeAllCardsDragable(false);
        Dealer.Deck.Enabled = false;
        DeckShapes.Add(Dealer);
        Dealer.Deck.DrawEnableAllCards(false);
        GameState = GameState.DealerInit;
        uiManager.PlayDealerCardCount(0, Dealer.Deck.Cards.Count, 0.2f);

        foreach(Card card in Dealer.Deck.Cards) {
            ReplayMode.GetInstance().AddDealerCardIndex(card);
        }
    }

    /// <summary>
    /// Destroys every joker model held in JokerDeck, then the first joker found in each row and
    /// each stack, and finally empties and detaches JokerDeck. The inner loops stop right after
    /// removing a card, because changing a List while foreach walks it throws on the next step.
    /// </summary>
    public void RemoveJokerCard(){
        if(JokerDeck.Deck == null)
            return;
        
        foreach(Card card in JokerDeck.Deck.Cards) {
            CardModel cardModel = GetCardShape(card);
            CardShapes.Remove(GetCardShape(card));
            Destroy(cardModel);
            Destroy(cardModel.gameObject);
        }
        foreach(Deck deck in rowDecks){
            foreach(Card card in deck.Cards){
                if(card.Rank == CardRank.Joker){
                    CardModel cardModel = GetCardShape(card);
                    CardShapes.Remove(GetCardShape(card));
                    Destroy(cardModel);
                    Destroy(cardModel.gameObject);
                    deck.Cards.Remove(card);
                    break;
                }
            }
        }
        foreach(DeckModel stackDeckModel in stackDeckModelList){
            foreach(Card card in stackDeckModel.Deck.Cards){
                if(card.Rank == CardRank.Joker){
                    CardModel cardModel = GetCardShape(card);
                    CardShapes.Remove(cardModel);
                    Destroy(cardModel);
                    Destroy(cardModel.gameObject);
                    stackDeckModel.Deck.Cards.Remove(card);
                    break;
                }
            }
        }
        JokerDeck.Deck.Cards.Clear();
        JokerDeck.Deck = null;
    }

    /// <summary>
    /// Replaces any existing joker deck with a new one holding a single face-up, enabled, draggable
    /// joker. Old joker models are first removed from CardShapes and destroyed.
    /// </summary>
    public void InitJokerCard(){
        if(JokerDeck.Deck != null){
            foreach(Card card in JokerDeck.Deck.Cards) {
                CardModel cardModel = GetCardShape(card);
                if(cardModel != null){
                    CardShapes.Remove(GetCardShape(card));
                    Destroy(cardModel);
                    Destroy(cardModel.gameObject);
                }
                    
            }
            JokerDeck.Deck = null;
        }
        JokerDeck.Deck = new Deck(Game);
        JokerDeck.Deck.Cards.Add(new Card(CardRank.Joker, CardSuit.Joker, JokerDeck.Deck));
        JokerDeck.UpdateCardShapes();
        JokerDeck.Deck.EnableAllCards(false);
        JokerDeck.Deck.MakeAllCardsDragable(false);
        JokerDeck.Deck.Enabled = false;
        JokerDeck.Deck.DrawEnableAllCards(false);

        JokerDeck.Deck.TopCard.Visible = true;
        JokerDeck.Deck.TopCard.Enabled = true;
        JokerDeck.Deck.TopCard.IsDragable = true;
    }

    /// <summary>
    /// Deals the opening layout. The seven rows are created on first use with Index 1 to 7, then 28
    /// cards go out in seven passes: pass i gives one card to each of rows i through 6, so row i
    /// ends with i + 1 cards (row 0 gets 1, row 6 gets 7). Each row's top card is turned up after
    /// its last pass, and the last row's top is marked IsTimeStartCard.
    /// </summary>
    public void InitGame() {        
        EmodeManager.GetInstance().InitEMode();

        rowDeckTopCardNumber.Clear();
        if(rowDecks == null) {
            rowDecks = new List<Deck>();
        }
        if(rowDecks.Count == 0) {
            for(int i = 0; i < 7; i++){
                Deck newDeck = new Deck(Game);
                rowDecks.Add(newDeck);

                DeckModel newRowDeckModel = InitRowDeckModel(i);

                DeckShapes.Add(newRowDeckModel);

                newRowDeckModel.HideCardSpacerZ = 0.2f;
                newRowDeckModel.CardSpacerZ = 0.58f;
                newRowDeckModel.CardSpacerY = 0.001f;
                newRowDeckModel.MaxCardsSpace = 10;

                newRowDeckModel.Deck = newDeck;
                newRowDeckModel.Deck.Index = i + 1;
            }
        }

        float delayTime = 0f;
        for(int i = 0; i < 7; i++) {
            for(int j = i; j < 7; j++){
                // The card dealt when j equals i is the last one row i receives. Checking here
                // steers each face-up top card away from the numbers of the earlier rows' top
                // cards, as far as the dealer allows.
                if(j == i)
                    CheckEasyModeSpread();

                Deck deck = rowDecks[j];
                Dealer.Deck.DrawSpread(deck, delayTime);

                delayTime += 0.05f;
            }
            rowDecks[i].TopCard.Visible = true;
            rowDecks[i].TopCard.Enabled = true;
            rowDecks[i].TopCard.IsDragable = true;
            AddEasyModeSpread(rowDecks[i].TopCard);
        }
        rowDecks[rowDecks.Count - 1].TopCard.IsTimeStartCard = true;
        // The dealer counter animates down from 52 to the cards that remain.
        uiManager.PlayDealerCardCount(52, Dealer.Deck.Cards.Count, 0.2f);
        SoundManager.Instance.PlayAudioClip(SoundType.GameSpread);
        // Stack decks are created only once; later games reuse them.
        if(stackDeckModelList[0].Deck == null) {
            for(int i = 0; i < 4; i++) {
                stackDeckModelList[i].Deck = new Deck(Game);
                DeckShapes.Add(stackDeckModelList[i]);

                stackDeckModelList[i].CardSpacerY = 0.01f;
                stackDeckModelList[i].MaxCardsSpace = 10;

                stackDeckModelList[i].Deck.Enabled = false;
            }
        }
		
        // The dealer's top card is enabled but not draggable.
        Dealer.Deck.TopCard.Enabled = true;
        Dealer.Deck.TopCard.IsDragable = false;
        
    }

    /// <summary>
    /// Starts the clock and opens play by setting GameState to Start. Replay also starts the
    /// OnReplayMode coroutine, and Mission shows a hint if hints are visible.
    /// </summary>
    public void TimeAttackTimeStart(){
        uiManager.StartGameTime();
        if(GameMgr.self.gameType == GameType.Replay) {
            StartCoroutine(OnReplayMode());
        }else if(GameMgr.self.gameType == GameType.Mission && MissionManager.Instance.Mission.IsHintVisible()){
            OnHintBtnClick();
        }

        
        GameState = GameState.Start;
        
    }

    /// <summary>
    /// Per-frame step of the start-up: DealerInit reveals one dealer card per frame and
    /// DealerCardSpread deals the table. Other states do nothing here.
    /// </summary>
    void Update () {
        switch(this.GameState) {
            case GameState.DealerInit:
                OnDealerInitAnimation();
                break;
            case GameState.DealerCardSpread:
                OnDealerCardSpreadAnimation();
                break;
        }
	}

    private int m_dealerInitIndex = 0;
    public GameObject emptyCardPrefab;
    /// <summary>
    /// Instantiates an empty row placeholder at the scene object tagged RowDeckPoint plus the row
    /// number, and returns its DeckModel.
    /// </summary>
    public DeckModel InitRowDeckModel(int rowCount) {
        GameObject gameObj = Instantiate(emptyCardPrefab) as GameObject;

        GameObject pointObj = GameObject.FindWithTag("RowDeckPoint" + rowCount);

        gameObj.transform.position = pointObj.transform.position;

        return gameObj.GetComponent<DeckModel>();
    }

    /// <summary>
    /// Marks one more dealer card drawable each frame and switches to DealerCardSpread after the
    /// last one. Example: 52 cards take 52 frames. It always returns true.
    /// </summary>
    public bool OnDealerInitAnimation() {
        Dealer.Deck.Cards[m_dealerInitIndex].DrawEnable = true;
        m_dealerInitIndex++;
        if(Dealer.Deck.Cards.Count - 1 < m_dealerInitIndex) {
            GameState = GameState.DealerCardSpread;
            m_dealerInitIndex = 0;
        }
        return true;
    }

    /// <summary>
    /// Deals the layout for the current mode and moves to DealerSetEnd in the same frame, so this
    /// runs only once.
    /// </summary>
    public bool OnDealerCardSpreadAnimation() {
		if(GameMgr.self.gameType == GameType.Mission){
			InitMission();
        }else if(GameMgr.self.gameType == GameType.Replay) {
            InitReplayGame();
        }else{
			InitGame();
		}
        GameState = GameState.DealerSetEnd;
        return true;
    }

    public void AddTurn(){
        uiManager.AddTurn();
    }

    /// <summary>
    /// Works out the end bonus. TimeAttack gives 5000 per second under 150 (finishing at 120
    /// seconds gives 30 × 5000 = 150000), and HighScore gives 10000 per turn under 100 (80 turns
    /// gives 200000). Mission reports success and medals and returns without GameResultEvent; other
    /// modes get no bonus.
    /// </summary>
    public void DoEndEvent(){
        ResetChanceCard();
        StopComboGauge();

        int timeBonus = 0;
        GameType gameType = GameMgr.self.gameType;
        if(gameType == GameType.TimeAttack){
            if(timeUI.GetGameTime() < 150){
                int minTime = 150 - timeUI.GetGameTime();
                timeBonus += minTime * 5000;
            }
        }else if(gameType == GameType.HighScore) {
            if(uiManager.GetTurn() < 100){
                int minTurn = 100 - uiManager.GetTurn();
                timeBonus += minTurn * 10000;
            }
        } else if(GameMgr.self.gameType == GameType.Mission) {
            bool success = MissionManager.Instance.EnableMissionSuccess(Score.self.GetScore(), uiManager.GetTurn(), timeUI.GetGameTime());
            int medal = MissionManager.Instance.EnableSubMission(Score.self.GetScore(), uiManager.GetTurn(), timeUI.GetGameTime());
            uiManager.MissionResultEvent(success, medal, Score.self.GetScore());
            return;
        }
        uiManager.GameResultEvent(true, Score.self.GetScore(), timeBonus);

    }
	
    /// <summary>
    /// Score multiplier: TimeAttack uses elapsed seconds and HighScore uses the turn count, through
    /// the same curve; other modes get 1.
    /// </summary>
    public float GetAddScoreRule(){
		float scoreRule = 1f;
		if(GameMgr.self.gameType == GameType.TimeAttack){
			scoreRule = GetTimeAttackAddScoreRule();
		}else if(GameMgr.self.gameType == GameType.HighScore){
			scoreRule = GetHighScoreAddScoreRule();
		}
		
		return scoreRule;
	}
	


	/// <summary>
	/// Gives (150 - seconds) / 100, never below 0, plus 0.5 at 50 seconds or less. Example: 40
	/// seconds gives 1.1 + 0.5 = 1.6, and 160 seconds gives 0.
	/// </summary>
	private float GetTimeAttackAddScoreRule(){
		float scoreRule = 1f;
		int gameTime = timeUI.GetGameTime();

		scoreRule = (150 - gameTime) <= 0 ? 0f : (150 - gameTime) / 100f;

        if(gameTime <= 50){
			scoreRule += 0.5f;
		}

		return scoreRule;
	}

	/// <summary>
	/// Same curve, counting turns: 100 turns gives 0.5, and 30 turns gives 1.2 + 0.5 = 1.7.
	/// </summary>
	private float GetHighScoreAddScoreRule(){
		float scoreRule = 1f;
		int gameTurn = uiManager.GetTurn();
		
		scoreRule = (150 - gameTurn) <= 0 ? 0f : (150 - gameTurn) / 100f;
		
		if(gameTurn <= 50){
			scoreRule += 0.5f;
		}
		
		return scoreRule;
	}

    public void EndTime(){
        timeUI.ExitGameTime();
    }

    /// <summary>
    /// Numbers of the cards already turned up during the current deal or dealer click;
    /// CheckEasyModeSpread keeps the next dealt card off these numbers.
    /// </summary>
    private List<int> rowDeckTopCardNumber = new List<int>();
    /// <summary>
    /// Records a dealt top card's number. A null card or the Match subtype records nothing, so a
    /// match deal is never rearranged.
    /// </summary>
    bool AddEasyModeSpread(Card card) {
        if(card == null)
            return false;

        if(GameMgr.self.gameSubType == GameSubType.Match)
            return false;

        rowDeckTopCardNumber.Add(card.Number);
        return true;
    }
    /// <summary>
    /// Scans the dealer from its last card backwards for the first card whose number is not in
    /// rowDeckTopCardNumber and moves it to the end, mirroring the change in the replay list. If
    /// every card matches, nothing moves. Example: with {7, 3} recorded and the dealer ending ...,
    /// 5, 3, 7, the 5 is moved to the end.
    /// </summary>
    bool CheckEasyModeSpread() {
        if(rowDeckTopCardNumber.Count == 0)
            return false;

        int dealerCardCount = Dealer.Deck.Cards.Count - 1;
        while(IsSameDealerCardsNumber(dealerCardCount)) {
            dealerCardCount--;
            if(dealerCardCount < 0){
                dealerCardCount = Dealer.Deck.Cards.Count - 1;
                break;
            }
        }
        //카드 바꿔치기가 발생했을 때
        if(dealerCardCount != Dealer.Deck.Cards.Count - 1) {
            Card card = Dealer.Deck.Cards[dealerCardCount];
            card.MoveToLast();
            ReplayMode.GetInstance().MoveToLastDealerCardIndex(Dealer.Deck.Cards.Count - 1, dealerCardCount, card);
        }
        return true;
    }
    bool IsSameDealerCardsNumber(int index) {
        for(int i = 0; i <= rowDeckTopCardNumber.Count - 1; i++) {
            if(Dealer.Deck.Cards[index].Number == rowDeckTopCardNumber[i])
                return true;
        }
        return false;
    }

    /// <summary>
    /// May trade the clicked face-down card for another card before it is revealed. The row with
    /// the largest enableCount below 13 decides the wanted number, and a matching face-down card
    /// (in HighScore also of the matching color) is looked for in the rows and then in the dealer.
    /// The two cards swap decks, and the replay's dealer order is updated to match.
    /// </summary>
    private bool SwapCard(ref Card swapCard){
        if(GameMgr.self.gameSubType == GameSubType.Match)
            return false;

        // The roll is 1 to 100, and the swap goes ahead only when it does not exceed the
        // intervention percent. Example: with 30, rolls 1 to 30 continue and the Match subtype
        // never swaps.
        int random = UnityEngine.Random.Range(1, 101);
        if(random > EmodeManager.GetInstance().GetInterVentionPercent())
            return false;
        //덱 카드가 남은 개수가 가장 많은 곳을 찾는다.
        int findDeckIndex = -1;
        int maxCount = 0;
        for(int i = 0; i <= rowDecks.Count - 1; i++) {
            if(rowDecks[i].enableCount == 13)
                continue;

            if(rowDecks[i].enableCount > maxCount) {
                maxCount = rowDecks[i].enableCount;
                findDeckIndex = i;
            }
        }

        // When every row has an enableCount of 13 or of 0 or less, there is no row to take a
        // number from.
        if(maxCount <= 0)
            return false;

        int swapNumber = 0;
        CardColor swapColor = CardColor.Black;
        //스왑할 번호를 얻어온다 swapNumber
        GetSwapCardNumber(ref swapNumber, ref swapColor, UnityEngine.Random.Range(0, 2), rowDecks[findDeckIndex], maxCount);
        // Only numbers 1 to 13 exist, so asking for one below an ace or one above a king stops the
        // swap.
        if(swapNumber <= 0 || swapNumber >= 14)
            return false;

        //현재 클릭한 덱과 swapNumber가 같은 번호를 가지고 있는 카드를 찾는다.
        bool isHighScoreMode = false;
        if(GameMgr.self.gameType == GameType.HighScore) {
            isHighScoreMode = true;
        }
        for(int i = 0; i <= rowDecks.Count - 1; i++) {
            for(int j = 0; j <= rowDecks[i].Cards.Count - 1; j++) {
                // Only face-down cards below a row's top are candidates: the scan of each row
                // stops at the first face-up card or at the top card.
                if(rowDecks[i].Cards[j].Visible || j == rowDecks[i].Cards.Count - 1)
                    break;

                bool isFindCard = (rowDecks[i].Cards[j].Number == swapNumber) ? true : false;
                if(isHighScoreMode && isFindCard)
                    isFindCard = (rowDecks[i].Cards[j].Color == swapColor) ? true : false;
                
                if(isFindCard) {
                    Deck targetDeck = swapCard.Deck;

                    //target - 마지막 index
                    int startIndex = 6;      //layout 값 48 / 8
                    // Maps row i, depth j to its slot in the recorded dealer list by counting the
                    // opening deal: pass 0 deals 7 cards, pass 1 deals 6, and so on, so each step
                    // deeper subtracts 6, then 5, then 4. Example: row 2, depth 2 gives 51 - 2 - 6
                    // - 5 = 38.
                    int swapTargetIndex = 51 - i;         
                    for(int n = 1; n <= j; n++) {
                        swapTargetIndex -= startIndex;
                        startIndex--;
                    }

                    //first - 마지막 index
                    startIndex = 6;      //layout 값 48 / 8
                    // The same mapping for the clicked card, whose row is Index minus one and
                    // whose depth is its deck's card count minus one.
                    int startTargetIndex = 51 - (targetDeck.Index - 1);
                    for(int n = 1; n <= targetDeck.Cards.Count - 1; n++) {
                        startTargetIndex -= startIndex;
                        startIndex--;
                    }

                    //리플레이 바꾸기
                    ReplayMode.GetInstance().SwapDealerCardIndex(startTargetIndex, swapTargetIndex);
                    // For a card found above depth 0, its replay entry is swapped step by step
                    // through each shallower slot of the row and finally into depth 0. This
                    // matches MoveToFirst below, which puts the clicked card at the bottom of row
                    // i.
                    if(j > 0) {
                        for(int n = j; n > 0; n--) {
                            startIndex = 6;      //layout 값 48 / 8
                            int originSwapTargetIndex = 51 - i;
                            for(int m = 1; m <= n; m++) {
                                originSwapTargetIndex -= startIndex;
                                startIndex--;
                            }

                            ReplayMode.GetInstance().SwapDealerCardIndex(swapTargetIndex, originSwapTargetIndex);
                            swapTargetIndex = originSwapTargetIndex;
                        }
                        startIndex = 6;      //layout 값 48 / 8
                        int originTargetIndex = 51 - i;
                        ReplayMode.GetInstance().SwapDealerCardIndex(swapTargetIndex, originTargetIndex);
                    }

                    // Each card takes the other's deck. swapCard is then set to targetDeck's top
                    // card, which the caller turns over, and both deck models refresh their card
                    // shapes.
                    rowDecks[i].Cards[j].Deck = targetDeck;
                    swapCard.Deck = rowDecks[i];

                    swapCard.MoveToFirst();

                    swapCard = targetDeck.TopCard;
                    //스왑되었으니 모양이 다른 카드가 바뀐 덱으로 이동된 경우 강제로 이동 처리시킨다.

                    GetDeckShape(rowDecks[i]).UpdateCardShapes();
                    GetDeckShape(targetDeck).UpdateCardShapes();
                    return true;
                }
            }
        }

        // Fallback search in the dealer: the first dealer card with the number, and in HighScore
        // the color, is traded. Its replay entry is swapped with the clicked card's slot and moved
        // to the front of the list, matching MoveToFirst on the dealer.
        for(int i = 0; i <= Dealer.Deck.Cards.Count - 1; i++) {
            bool isFindCard = (Dealer.Deck.Cards[i].Number == swapNumber) ? true : false;
            if(isHighScoreMode && isFindCard)
                isFindCard = (Dealer.Deck.Cards[i].Color == swapColor) ? true : false;

            if(isFindCard) {
                Deck targetDeck = swapCard.Deck;

                int startIndex = 6;      //layout 값 48 / 8
                int swapTargetIndex = i;
                int startTargetIndex = 51 - (targetDeck.Index - 1);
                for(int n = 1; n <= targetDeck.Cards.Count - 1; n++) {
                    startTargetIndex -= startIndex;
                    startIndex--;
                }

                ReplayMode.GetInstance().SwapDealerCardIndex(startTargetIndex, swapTargetIndex);
                ReplayMode.GetInstance().MoveToFirstDealerCardIndex(swapTargetIndex);

                Dealer.Deck.Cards[i].Deck = targetDeck;
                swapCard.Deck = Dealer.Deck;

                swapCard.MoveToFirst();

                swapCard = targetDeck.TopCard;
                //스왑되었으니 모양이 다른 카드가 바뀐 덱으로 이동된 경우 강제로 이동 처리시킨다.
                GetDeckShape(Dealer.Deck).UpdateCardShapes();
                GetDeckShape(targetDeck).UpdateCardShapes();
                return true;
            }
        }
        return false;   //스왑 카드 실패
    }

    /// <summary>
    /// Type 0 asks for one below the row's top card; type 1 asks for one above the card at index
    /// Count - maxFindCount. Either way the color comes from that same card. Example: a top card of
    /// 9 with type 0 gives 8; with 10 cards, maxFindCount 3 and a 6 at index 7, type 1 gives 7. A
    /// null deck yields 0, which SwapCard rejects.
    /// </summary>
    private void GetSwapCardNumber(ref int swapNumber, ref CardColor swapColor, int type, Deck findDeck, int maxFindCount) {
        //type == 0 내려가는 코드 type == 1 올라가는 코드

        if(findDeck == null) {
            swapNumber = 0;
            return;
        }

        if(type == 0){
            swapNumber = findDeck.TopCard.Number - 1;
            swapColor = findDeck.TopCard.Color;
            return;
        }

        int cardIndex = findDeck.Cards.Count - maxFindCount;
        swapNumber = findDeck.Cards[cardIndex].Number + 1;

       
        swapColor = findDeck.Cards[cardIndex].Color;
    }

    /// <summary>
    /// UndoDealerClick sets this false, and UndoTurn refuses from then on until something sets it
    /// true again.
    /// </summary>
    public bool isUndoTurn = true;
    /// <summary>
    /// Points applied per undo when GiveStar returns false, shown at UndoPointPos.
    /// </summary>
    private int UndoGivePoint = -1500;
    private Vector3 UndoPointPos = new Vector3(-0.73f, 0.1f, -5f);

    /// <summary>
    /// Refused when undoMgr is missing, isUndoTurn is false, the game is paused or there is nothing
    /// to undo. Otherwise it charges a star, or 1500 points if GiveStar returns false, clears any
    /// hint and hands off to undoMgr.PlayUndo.
    /// </summary>
    public bool UndoTurn() {
        if(undoMgr == null)
            return false;

        if(!isUndoTurn){
            return false;
        }
        
        if(GamePause || undoMgr.GetUndoCount() == 0)
            return false;
        //게임을 플레이 한 후면 점수 감소, 메달 감소/ 플레이 전이면 메달 감소
        if(!MedalManager.GetInstance().GiveStar()){
            Camera tempCamera = NGUITools.FindCameraForLayer(CardShapes[0].gameObject.layer);
            Score.self.PlayScore(true, UndoGivePoint, 1, tempCamera.WorldToViewportPoint(UndoPointPos));
        }
        

        //Tip 초기화
        DestroyHintLine();

        undoMgr.PlayUndo();

        return true;
    }

    /// <summary>
    /// Pulls the last dealt card back from each of the first cardCount rows, last row first, in
    /// 0.05-second steps. Each row that still has cards gets its new top card turned face up.
    /// </summary>
    public void UndoDealerClick(int cardCount){
        isUndoTurn = false;

        if(Dealer.Deck.TopCard != null)
            Dealer.Deck.TopCard.Enabled = false;

        float delayTime = 0f;
        for(int i = cardCount - 1; i >= 0; i--) {
            rowDecks[i].DrawUndoSpread(Dealer.Deck, delayTime);
			
            delayTime += 0.05f;
			if(rowDecks[i].Cards.Count != 0){
		            rowDecks[i].TopCard.Visible = true;
		            rowDecks[i].TopCard.Enabled = true;
		            rowDecks[i].TopCard.IsDragable = true;
	        }
			
        }
		
		uiManager.PlayDealerCardCount(uiManager.GetDealarCardCount(), Dealer.Deck.Cards.Count, 0.2f);
		CalculateDragableCards();
    }


    /// <summary>
    /// Turns a row's top card face down again; IsUndoCard keeps the later reopening from scoring or
    /// swapping.
    /// </summary>
    public void UndoVisibleClick(int rowIndex){
        rowDecks[rowIndex].TopCard.Visible = false;
        rowDecks[rowIndex].TopCard.IsDragable = false;
        rowDecks[rowIndex].TopCard.IsUndoCard = true;
		
        GetCardShape(rowDecks[rowIndex].TopCard).animation.Play("CardClose");
        CalculateDragableCards();
    }

    /// <summary>
    /// Moves the top moveIndex cards of rowDecks[rowIndex] back to rowDecks[beforeIndex]; a
    /// beforeIndex of -1 sends the top card to JokerDeck instead. As in the drag loop, i never
    /// advances, and each pass animates the card that has just become the receiving deck's top.
    /// Example: 8 cards and moveIndex 3 start at index 5.
    /// </summary>
    public void UndoCardMove(int beforeIndex, int rowIndex, int moveIndex){
        if(beforeIndex == -1){
            UndoJokerCardMoveToDeck(rowIndex);
            return;
        }
        Deck beforeDeck = rowDecks[rowIndex];
        Deck currentDeck = rowDecks[beforeIndex];

        int startIndex = beforeDeck.Cards.Count - moveIndex;
        DeckModel currentDeckModel = GetDeckShape(currentDeck);
        for(int i = startIndex; i < beforeDeck.Cards.Count; ) {
            beforeDeck.Cards[i].Deck = currentDeck;

            CardModel currentCard = GetCardShape(currentDeck.TopCard);
            Vector3 cardMovePos = currentDeckModel.GetCardPosition(currentDeck.TopCard);
            currentCard.moveProperty.Init(cardMovePos, 0.2f);
            currentCard.moveProperty.InitYAngle(-180f);
            currentCard.State = CardModel.CardState.Move;
        }

        CalculateDragableCards();
    }

    /// <summary>
    /// Sends the row's top card back to JokerDeck with the same move animation.
    /// </summary>
    private void UndoJokerCardMoveToDeck(int rowIndex){
        Deck beforeDeck = rowDecks[rowIndex];
        Deck currentDeck = JokerDeck.Deck;

        int startIndex = beforeDeck.Cards.Count - 1;
        DeckModel currentDeckModel = GetDeckShape(currentDeck);
        for(int i = startIndex; i < beforeDeck.Cards.Count;) {
            beforeDeck.Cards[i].Deck = currentDeck;

            CardModel currentCard = GetCardShape(currentDeck.TopCard);
            Vector3 cardMovePos = currentDeckModel.GetCardPosition(currentDeck.TopCard);
            currentCard.moveProperty.Init(cardMovePos, 0.2f);
            currentCard.moveProperty.InitYAngle(-180f);
            currentCard.State = CardModel.CardState.Move;
        }

        CalculateDragableCards();
    }

    /// <summary>
    /// Splits the last non-empty stack back onto the rows. Positions from cardIndex up go to the
    /// second row and positions below it go to the first, each card animated toward the receiving
    /// deck's new top slot. Example: a 13-card stack with cardIndex 5 returns positions 12 down to
    /// 5 (8 cards) to the second row and 4 down to 0 (5 cards) to the first. buildScore then goes
    /// to GiveTotalScore.
    /// </summary>
    public void UndoCardBuild(int cardIndex, int firstDeckIndex, int secondDeckIndex, int buildScore){
        Deck firstDeck = rowDecks[firstDeckIndex];
        Deck secondDeck = rowDecks[secondDeckIndex];

        DeckModel firstDeckModel = GetDeckShape(firstDeck);
        DeckModel secondDeckModel = GetDeckShape(secondDeck);
        for(int i = stackDeckModelList.Count - 1; i >= 0; i--){
            if(stackDeckModelList[i].Deck.Cards.Count != 0){
                for(int j = stackDeckModelList[i].Deck.Cards.Count - 1; j >= cardIndex; j--) {
                    stackDeckModelList[i].Deck.Cards[j].Deck = secondDeck;

                    CardModel currentCard = GetCardShape(secondDeck.TopCard);
                    Vector3 cardMovePos = secondDeckModel.GetCardPosition(secondDeck.TopCard);
                    currentCard.moveProperty.Init(cardMovePos, 0.2f);
                    currentCard.moveProperty.InitYAngle(-180f);
                    currentCard.State = CardModel.CardState.Move;
                }

                for(int j = cardIndex - 1; j >= 0; j--) {
                    stackDeckModelList[i].Deck.Cards[j].Deck = firstDeck;

                    CardModel currentCard = GetCardShape(firstDeck.TopCard);
                    Vector3 cardMovePos = firstDeckModel.GetCardPosition(firstDeck.TopCard);
                    currentCard.moveProperty.Init(cardMovePos, 0.2f);
                    currentCard.moveProperty.InitYAngle(-180f);
                    currentCard.State = CardModel.CardState.Move;
                }

                break;
            }
        }

        Score.self.GiveTotalScore(buildScore);
        //완성 이벤트 취소될 수 있으니
        CalculateDragableCards();
    }

    /// <summary>
    /// Deals the mission layout with the same pass pattern as InitGame, but stops after
    /// initDivideCard cards or when the dealer empties. The break leaves only the current pass, so
    /// the check repeats on every pass. When the mission keeps all cards closed, top cards are
    /// enabled but stay face down and unrecorded, and the last row that received a card holds the
    /// clock-start card.
    /// </summary>
    private void InitMission() {
        rowDeckTopCardNumber.Clear();
        if(rowDecks == null) {
            rowDecks = new List<Deck>();
        }
        if(rowDecks.Count == 0) {
            for(int i = 0; i < 7; i++) {
                Deck newDeck = new Deck(Game);
                rowDecks.Add(newDeck);

                DeckModel newRowDeckModel = InitRowDeckModel(i);

                DeckShapes.Add(newRowDeckModel);

                newRowDeckModel.HideCardSpacerZ = 0.2f;
                newRowDeckModel.CardSpacerZ = 0.58f;
                newRowDeckModel.CardSpacerY = 0.001f;
                newRowDeckModel.MaxCardsSpace = 10;

                newRowDeckModel.Deck = newDeck;
            }
        }

        float delayTime = 0f;
        int maxMissionDraw = 0;

        int topCardIndex = 0;
        for(int i = 0; i < 7; i++) {
            for(int j = i; j < 7; j++) {

                if(Dealer.Deck.Cards.Count <= 0 || MissionManager.Instance.Mission.initDivideCard <= maxMissionDraw)
                    break;
                if(j == i)
                    CheckEasyModeSpread();

                Deck deck = rowDecks[j];
                Dealer.Deck.DrawSpread(deck, delayTime);

                delayTime += 0.05f;
                maxMissionDraw++;
            }

            if(rowDecks[i].TopCard != null) {
                if(!MissionManager.Instance.Mission.IsAllCardClose()) {
                    rowDecks[i].TopCard.Visible = true;
                    rowDecks[i].TopCard.IsDragable = true;
                    AddEasyModeSpread(rowDecks[i].TopCard);
                }
                rowDecks[i].TopCard.Enabled = true;
                
            }
            if(rowDecks[i].TopCard != null) {
                topCardIndex = i;
            }
        }
        rowDecks[topCardIndex].TopCard.IsTimeStartCard = true;

        uiManager.PlayDealerCardCount(uiManager.GetDealarCardCount(), Dealer.Deck.Cards.Count, 0.2f);
        SoundManager.Instance.PlayAudioClip(SoundType.DealerClick);
        if(stackDeckModelList[0].Deck == null) {
            for(int i = 0; i < 4; i++) {
                stackDeckModelList[i].Deck = new Deck(Game);
                DeckShapes.Add(stackDeckModelList[i]);

                stackDeckModelList[i].CardSpacerY = 0.01f;
                stackDeckModelList[i].MaxCardsSpace = 10;

                stackDeckModelList[i].Deck.Enabled = false;
            }
        }

        if(Dealer.Deck.TopCard != null) {
            Dealer.Deck.TopCard.Enabled = true;
            Dealer.Deck.TopCard.IsDragable = false;
        }

        MissionManager.Instance.ResetBuildCount();
    }

    /// <summary>
    /// Mission version of CorrentCardEvent. It moves cardCount cards into the first empty stack
    /// among the first stackCount, and filling the last of them ends the game; the undo list is not
    /// cleared here.
    /// </summary>
    private void CorrentCardEventInMission(int index, int cardCount, int stackCount) {
        for(int i = 0; i < stackCount; i++) {
            if(stackDeckModelList[i].Deck.Cards.Count == 0) {
                rowDecks[index].Draw(stackDeckModelList[i].Deck, cardCount);
                stackDeckModelList[i].Deck.EnableAllCards(false);
                stackDeckModelList[i].Deck.MakeAllCardsDragable(false);
                stackDeckModelList[i].State = DeckModel.DeckState.Stack;
                if(i == stackCount - 1){
                    stackDeckModelList[i].EndStack = true;
                    EndTime();
                }

                break;
            }
        }
    }

    public void OnMissionExplainBtnDown(){
        uiManager.ActiveMissionExplain(true);
    }

    public void OnMissionExplainCloseBtnDown() {
        uiManager.ActiveMissionExplain(false);
    }

    private CardSuit comboSuit = CardSuit.SuitCount;
    private bool isCombo;

    /// <summary>
    /// Plays a cheer when stacked suits follow Hearts then Diamonds, Diamonds then Clovers, or
    /// Clovers then Spades, then remembers this suit for the next call. Random.Range(0, 2) returns
    /// 0 or 1, picking one of two neighbouring sound types; the third case assigns isCombo inside
    /// its condition.
    /// </summary>
    public void PlayAllComboSuitSound(CardSuit suit) {
        if(comboSuit == CardSuit.Hearts && suit == CardSuit.Diamonds) {
            isCombo = true;
            SoundManager.Instance.PlayAudioClip(SoundType.Yeah01_Interjection + UnityEngine.Random.Range(0, 2));
        } else {
            isCombo = comboSuit == CardSuit.Diamonds && suit == CardSuit.Clovers;
            if(isCombo) {
                SoundManager.Instance.PlayAudioClip(SoundType.Wow01_Interjection + UnityEngine.Random.Range(0, 2));
            } else if(isCombo = comboSuit == CardSuit.Clovers && suit == CardSuit.Spades) {
                SoundManager.Instance.PlayAudioClip(SoundType.Eya02_Interjection);
            } else {
                isCombo = false;
            }
        }
        comboSuit = suit;
    }

    /// <summary>
    /// Replay version of InitDealer: rebuilds the dealer in the recorded order, with no shuffle and
    /// nothing recorded back.
    /// </summary>
    public void InitDealerToReplayMode(){
        if(Dealer.Deck != null)
            return;

        Dealer.HideCardSpacerX = 0.002f;
        Dealer.CardSpacerY = 0.001f;
        Dealer.HideCardSpacerZ = -0.002f;
        Dealer.Deck = new Deck(Game);
        ReplayDataInfo info = ReplayMode.GetInstance().replayDataInfo;

        foreach(int cardIndex in info.replayData[(int)ReplayMode.ReplayDataType.DealerCardList]) {
            CardSuit suit = (CardSuit)((cardIndex - 1) / 13 + 1);
            CardRank rank = (CardRank)((cardIndex % 13 == 0) ? 13 : cardIndex % 13);

            Dealer.Deck.Cards.Add(new Card(rank, suit, Dealer.Deck));
        }
        Dealer.UpdateCardShapes();

        Dealer.Deck.Index = 0;
        
        Dealer.Deck.EnableAllCards(false);
        Dealer.Deck.MakeAllCardsDragable(false);
        Dealer.Deck.Enabled = false;
        DeckShapes.Add(Dealer);
        Dealer.Deck.DrawEnableAllCards(false);
        GameState = GameState.DealerInit;
        uiManager.PlayDealerCardCount(0, Dealer.Deck.Cards.Count, 0.2f);
    }

    /// <summary>
    /// Same deal as InitGame but without CheckEasyModeSpread or AddEasyModeSpread, so the dealer
    /// order read from replay data is dealt exactly as it stands.
    /// </summary>
    public void InitReplayGame() {
        rowDeckTopCardNumber.Clear();
        if(rowDecks == null) {
            rowDecks = new List<Deck>();
        }
        if(rowDecks.Count == 0) {
            for(int i = 0; i < 7; i++) {
                Deck newDeck = new Deck(Game);
                rowDecks.Add(newDeck);

                DeckModel newRowDeckModel = InitRowDeckModel(i);

                DeckShapes.Add(newRowDeckModel);

                newRowDeckModel.HideCardSpacerZ = 0.2f;
                newRowDeckModel.CardSpacerZ = 0.58f;
                newRowDeckModel.CardSpacerY = 0.001f;
                newRowDeckModel.MaxCardsSpace = 10;

                newRowDeckModel.Deck = newDeck;
                newRowDeckModel.Deck.Index = i + 1;
            }
        }

        float delayTime = 0f;
        for(int i = 0; i < 7; i++) {
            for(int j = i; j < 7; j++) {
                Deck deck = rowDecks[j];
                Dealer.Deck.DrawSpread(deck, delayTime);
                delayTime += 0.05f;
            }
            rowDecks[i].TopCard.Visible = true;
            rowDecks[i].TopCard.Enabled = true;
            rowDecks[i].TopCard.IsDragable = true;
        }
        rowDecks[rowDecks.Count - 1].TopCard.IsTimeStartCard = true;
        uiManager.PlayDealerCardCount(52, Dealer.Deck.Cards.Count, 0.2f);
        SoundManager.Instance.PlayAudioClip(SoundType.GameSpread);
        if(stackDeckModelList[0].Deck == null) {
            for(int i = 0; i < 4; i++) {
                stackDeckModelList[i].Deck = new Deck(Game);
                DeckShapes.Add(stackDeckModelList[i]);

                stackDeckModelList[i].CardSpacerY = 0.01f;
                stackDeckModelList[i].MaxCardsSpace = 10;

                stackDeckModelList[i].Deck.Enabled = false;
            }
        }
        Dealer.Deck.TopCard.Enabled = true;
        Dealer.Deck.TopCard.IsDragable = false;
    }

    /// <summary>
    /// Plays recorded actions in order, starting each one only after the last touched card is in
    /// Stop and not isReplayState. A non-zero MoveIndex code moves that card and everything above
    /// it to row ArrivalDeckIndex - 1. A code of 0 with deck 0 repeats a dealer click, and a code
    /// of 0 with any other deck turns over that row's top card and adds a 0.5-second wait. After
    /// each finished action a full 13-card run is stacked and, unless the action was a card
    /// opening, the suit effect plays.
    /// </summary>
    IEnumerator OnReplayMode() {
        bool isContinue = true;
        float waitTime = 0f;
        int replayIndex = 0;
        ReplayDataInfo dataInfo = ReplayMode.GetInstance().replayDataInfo;
        int replayCount = dataInfo.replayData[(int)ReplayMode.ReplayDataType.MoveIndex].Count;
        CardModel cardModel = null;
        
        while(replayIndex < replayCount) {
            if(cardModel != null) {
                if(cardModel.State == CardModel.CardState.Stop && !cardModel.isReplayState) {
                    yield return new WaitForSeconds(waitTime);
                    replayIndex++;
                    bool rightOrder = true;
                    int rightCount = 0;

                    DeckModel newDeck = GetDeckShape(cardModel.Card.Deck);
                    for(int j = newDeck.Deck.Cards.Count - 1; j >= 0; j--) {
                        if(rightOrder) {
                            if(j != 0) {
                                if(!newDeck.Deck.Cards[j - 1].Visible || IsWrongPlacement(newDeck.Deck.Cards[j], newDeck.Deck.Cards[j - 1])) {
                                    rightOrder = false;
                                }
                            }
                            rightCount++;
                        } else {
                            break;
                        }
                    }
                    if(rightCount == 13) {
                        newDeck.PlaySound(SoundType.LastLanding);
                        CorrentCardEvent(newDeck.Deck.Index - 1);
                    }
                    isContinue = true;
                    if(waitTime == 0f) {
                        int suitIndex = (int)cardModel.Card.Suit - 1;
                        EffectManager.GetInstance().PlayEffect(EffectType.Bling_Heart2 + suitIndex, newDeck.GetCardPosition(cardModel.Card));
                    }

                    waitTime = 0;
                } else {
                    isContinue = false;
                }
            }
            if(isContinue && replayIndex < replayCount) {
                int moveIndex = dataInfo.replayData[(int)ReplayMode.ReplayDataType.MoveIndex][replayIndex];
                int deckIndex = dataInfo.replayData[(int)ReplayMode.ReplayDataType.ArrivalDeckIndex][replayIndex];
                if(moveIndex != 0) {
                    CardSuit suit = (CardSuit)((moveIndex - 1) / 13 + 1);
                    CardRank rank = (CardRank)((moveIndex % 13 == 0) ? 13 : moveIndex % 13);
                    cardModel = GetCardModelByRankSuit(rank, suit);
                    if(cardModel != null) {
                        DeckModel oldDeckShape = GetDeckShape(cardModel.Card.Deck);
                        //한 번에 이동 못하기 때문에 직접 덱 이동 처리를 한다.
                        if(oldDeckShape.Deck != rowDecks[deckIndex - 1]) {
                            int startIndex = oldDeckShape.Deck.Cards.IndexOf(cardModel.Card);
                            for(int i = startIndex; i < oldDeckShape.Deck.Cards.Count; ) {
                                oldDeckShape.Deck.Cards[i].Deck = rowDecks[deckIndex - 1];
                            }
                        }

                        DeckModel newDeck = GetDeckShape(rowDecks[deckIndex - 1]);
                        // The moved cards are animated to their new slots in RE_Drag state, and
                        // the new top card becomes the one waited on.
                        for(int i = newDeck.Deck.Cards.IndexOf(cardModel.Card); i < newDeck.Deck.Cards.Count; i++) {
                            CardModel _card = GetCardShape(newDeck.Deck.Cards[i]);
                            _card.moveProperty.Init(newDeck.GetCardPosition(_card.Card), 0.5f);
                            _card.moveProperty.InitYAngle(-180f);
                            _card.State = CardModel.CardState.RE_Drag;
                        }
                        cardModel = GetCardShape(newDeck.Deck.TopCard);
                    }
                } else if(deckIndex == 0) {
                    float delayTime = 0f;
                    for(int i = 0; i < 7; i++) {
                        if(rowDecks[i].TopCard != null)
                            rowDecks[i].TopCard.Enabled = false;
                        Dealer.Deck.DrawSpread(rowDecks[i], delayTime);
                        delayTime += 0.05f;

                        rowDecks[i].TopCard.Visible = true;
                        rowDecks[i].TopCard.Enabled = true;
                        rowDecks[i].TopCard.IsDragable = true;

                        if(GetDeckShape(rowDecks[i]).CardPosReadjust()){
                            GetDeckShape(rowDecks[i]).DeckCardsPosReadjust();
                        }

                        if(i == 6)
                            cardModel = GetCardShape(rowDecks[i].TopCard);
                        if(Dealer.Deck.Cards.Count == 0) {
                            cardModel = GetCardShape(rowDecks[i].TopCard);
                            break;
                        }
                    }
                    if(Dealer.Deck.TopCard != null)
                        Dealer.Deck.TopCard.Enabled = true;

                    uiManager.PlayDealerCardCount(uiManager.GetDealarCardCount(), Dealer.Deck.Cards.Count, 0.2f);
                    SoundManager.Instance.PlayAudioClip(SoundType.DealerClick);

                } else {
                    DeckModel newDeck = GetDeckShape(rowDecks[deckIndex - 1]);
                    cardModel = GetCardShape(newDeck.Deck.TopCard);
                    if(cardModel != null) {
                        cardModel.PlaySound(SoundType.CardOpen);

                        cardModel.Card.Visible = true;
                        cardModel.Card.Enabled = true;
                        cardModel.Card.IsDragable = true;
                        Score.self.PlayScore(true, 300, 1, NGUITools.FindCameraForLayer(cardModel.gameObject.layer).WorldToViewportPoint(cardModel.MyTransform.position));
                        EffectManager.GetInstance().PlayEffect(EffectType.CardOpen_Effect, cardModel.MyTransform.position);
                        waitTime = 0.5f;
                    }
                }
            }
            yield return null;
        }
        
    }

    /// <summary>
    /// Returns the first model with this rank and suit, or null when no model has been created for
    /// such a card.
    /// </summary>
    private CardModel GetCardModelByRankSuit(CardRank rank, CardSuit suit) {
        for(int i = 0; i < CardShapes.Count; i++) {
            if(CardShapes[i].Card.Rank == rank && CardShapes[i].Card.Suit == suit) {
                return CardShapes[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Hides or shows every row's top card. An empty row is passed over.
    /// </summary>
    public void SettingGamePause(bool isPause){
        foreach(Deck _deck in rowDecks){
            if(_deck.TopCard != null)
                _deck.TopCard.Visible = !isPause;
        }
    }

    /// <summary>
    /// Passes elapsed seconds in TimeAttack and the turn count in every other mode as the time
    /// value.
    /// </summary>
    public void PlayBuildEventUI(int generalScore, int deckTotalScore, DeckStackType stackType, int comboBonus, float timeTurnBonus){
        int time = GameMgr.self.gameType == GameType.TimeAttack ? timeUI.GetGameTime() : uiManager.GetTurn();
        uiManager.PlayBuildEventUI(stackType, generalScore, comboBonus, timeTurnBonus, deckTotalScore, time);
    }

    public Material lineMaterial;
    public Texture2D frontTex;
    public Texture2D backTex;
    /// <summary>
    /// The drawn hint arrow. While it exists, or while HintObject is active, OnHintBtnClick shows
    /// no new hint.
    /// </summary>
    VectorLine arrowLine;
    public GameObject HintObject;
    /// <summary>
    /// Shows one hint and returns true, or returns false when a hint is already shown or nothing
    /// applies. In order, it looks for: a drag-enabled card that fits on another row's face-up top
    /// card under IsWrongPlacement; a face-down top card to turn over; while the dealer has cards,
    /// a card to move into an empty row (face-up first, then any drag-enabled card); and finally
    /// the dealer itself.
    /// </summary>
    public bool OnHintBtnClick(){
        if(arrowLine != null || HintObject.activeSelf)
            return false;

        bool isAlreadyMove = false;
        for(int i = 0; i < rowDecks.Count; i++) {
            Card nextCard = rowDecks[i].GetDragEnableCard();
            if(nextCard != null) {
                for(int j = 0; j < rowDecks.Count; j++) {
                    if(rowDecks[j].TopCard != null && i != j && rowDecks[j].TopCard.Visible) {
                        if(IsWrongPlacement(nextCard, rowDecks[j].TopCard))
                            continue;

                        Vector3 startPos = GetCardShape(rowDecks[j].TopCard).MyTransform.position;
                        Vector3 endPos = GetCardShape(nextCard).MyTransform.position;
                        GetCardMoveHintPos(i >= j, ref startPos, ref endPos);
                        OnHintLineDraw(startPos, endPos);
                        isAlreadyMove = true;
                        return true;
                    }
                }
            }
        }
        if(!isAlreadyMove){
            for(int i = 0; i < rowDecks.Count; i++) {
                if(rowDecks[i].TopCard != null && !rowDecks[i].TopCard.Visible) {
                    Vector3 startPos = GetCardShape(rowDecks[i].TopCard).MyTransform.position;
                    // The hint object is placed 1.3 further in z and 0.2 higher than the face-down
                    // card and turned to face it.
                    startPos.z += 1.3f;
                    startPos.y += 0.2f;
                    HintObject.transform.position = startPos;
                    HintObject.transform.LookAt(GetCardShape(rowDecks[i].TopCard).MyTransform.position);
                    HintObject.SetActive(true);
                    HintObject.animation.Play("HintCardOpen");
                    HintObject.animation.wrapMode = WrapMode.Loop;
                    isAlreadyMove = true;
                    return true;
                }
            }
        }

        if(!isAlreadyMove && Dealer.Deck.Cards.Count > 0) {
            for(int i = 0; i < rowDecks.Count; i++) {
                if(rowDecks[i].Cards.Count == 0) {
                    for(int j = 0; j < rowDecks.Count; j++) {
                        Card cardVisible = rowDecks[j].GetDragEnableAndVisibleCard();
                        if(cardVisible != null) {
                            Vector3 startPos = GetDeckShape(rowDecks[i]).transform.position;
                            Vector3 endPos = GetCardShape(cardVisible).MyTransform.position;

                            GetCardMoveHintPos(i < j, ref startPos, ref endPos);

                            OnHintLineDraw(startPos, endPos);
                            isAlreadyMove = true;
                            return true;
                        }
                    }
                    if(!isAlreadyMove) {
                        for(int j = 0; j < rowDecks.Count; j++) {
                            Card card = rowDecks[j].GetDragEnableCard();
                            if(card != null) {
                                Vector3 startPos = GetDeckShape(rowDecks[i]).transform.position;
                                Vector3 endPos = GetCardShape(card).MyTransform.position;
                                GetCardMoveHintPos(i < j, ref startPos, ref endPos);
                                OnHintLineDraw(startPos, endPos);
                                isAlreadyMove = true;
                                return true;
                            }
                        }
                    }
                }
            }
        }

        if(!isAlreadyMove && Dealer.Deck.Cards.Count > 0) {
            Vector3 startPos = Dealer.transform.position;
            startPos.z -= 1.3f;
            startPos.x += 1f;
            startPos.y += 0.2f;
            HintObject.transform.position = startPos;
            HintObject.transform.LookAt(Dealer.transform.position);
            HintObject.SetActive(true);
            HintObject.animation.Play("HintCardOpen");
            HintObject.animation.wrapMode = WrapMode.Loop;
            return true;
        }

        return false;
    }

    private int HintGivePoint = -1500;
    private Vector3 HintPointPos = new Vector3(0.85f, 0.1f, -5f);

    /// <summary>
    /// Charges for a hint the way UndoTurn charges for an undo: a star through GiveStar, otherwise
    /// 1500 points. It is free in Mission while hints are visible.
    /// </summary>
    public void SubtractionHintPoint(){
        if(GameMgr.self.gameType == GameType.Mission && MissionManager.Instance.Mission.IsHintVisible()) {
            return;
        }
        if(!MedalManager.GetInstance().GiveStar()){
            Camera tempCamera = NGUITools.FindCameraForLayer(CardShapes[0].gameObject.layer);
            Score.self.PlayScore(true, HintGivePoint, 1, tempCamera.WorldToViewportPoint(HintPointPos));
        }
    }

    /// <summary>
    /// Moves the two ends 0.2 apart in x, in a direction set by isLeft, and moves both by -0.3 in
    /// z.
    /// </summary>
    private void GetCardMoveHintPos(bool isLeft, ref Vector3 startPos, ref Vector3 endPos){
        if(isLeft){
            startPos.x -= 0.2f;
            endPos.x += 0.2f;
        }else{
            startPos.x += 0.2f;
            endPos.x -= 0.2f;
        }
        startPos.z -= 0.3f;
        endPos.z -= 0.3f;
    }

    /// <summary>
    /// Draws a curved arrow in screen space. Both ends are projected with the main camera, three
    /// inner points are taken at 0.25, 0.5 and 0.7 along a Slerp between them, and the five points
    /// make a spline over a 50-point line with arrow caps at both ends. Any earlier line is
    /// destroyed first.
    /// </summary>
    public void OnHintLineDraw(Vector3 startPos, Vector3 endPos) {
        SoundManager.Instance.PlayAudioClip(SoundType.HintAlarm);
        DestroyHintLine();

        startPos = Camera.main.WorldToScreenPoint(startPos);
        endPos = Camera.main.WorldToScreenPoint(endPos);

        Vector3 points1 = Vector3.Slerp(startPos, endPos, 0.25f);
        Vector3 points2 = Vector3.Slerp(startPos, endPos, 0.5f);
        Vector3 points3 = Vector3.Slerp(startPos, endPos, 0.7f);

        Vector2 startPoint = new Vector2(startPos.x, startPos.y);
        Vector2 endPoint = new Vector2(endPos.x, endPos.y);
        Vector2 midPoint = new Vector2(points2.x, points2.y);
        Vector2 point1 = new Vector2(points1.x, points1.y);
        Vector2 point2 = new Vector2(points3.x, points3.y);
        VectorLine.SetEndCap("Arrow", EndCap.Both, lineMaterial, new Texture2D[] { frontTex, backTex });
        arrowLine = new VectorLine("Arrow", new Vector2[50], lineMaterial, 50f, LineType.Continuous, Joins.Weld);
        Vector2[] controlPointArray = { startPoint, point1, midPoint, point2, endPoint };

        arrowLine.MakeSpline(controlPointArray);
        arrowLine.endCap = "Arrow";
        arrowLine.continuousTexture = false;
        arrowLine.Draw();
        
    }

    /// <summary>
    /// Hides HintObject and, if an arrow exists, destroys it together with its Arrow end cap.
    /// </summary>
    public void DestroyHintLine() {
        HintObject.SetActive(false);

        if(arrowLine != null) {
            VectorLine.Destroy(ref arrowLine);
            VectorLine.RemoveEndCap("Arrow");
        }
    }

    /// <summary>
    /// Combo window in seconds and the tick at which OnComboGauge drains it: 10 / 0.1 is about 100
    /// ticks.
    /// </summary>
    private float MaxTimeAttackComboTime = 10f;
    private float SubComboTime = 0.1f;

    private int TimeAttackComboCount;
    /// <summary>
    /// Multiplier used for scores: the combo count plus one. It is 1 with no combo and at most 5,
    /// since TimeAttackComboLimit caps the count at 4.
    /// </summary>
    public int GetTimeAttackComboCount() {
        return TimeAttackComboCount + 1;
    }

    StringBuilder sb = new StringBuilder();
    /// <summary>
    /// A scoring event while the gauge runs refills it to the full 10 seconds and raises the combo
    /// count. The first event instead starts the gauge with count 1 and launches the draining
    /// coroutine. Example: three quick events give counts 1, 2, 3 and multipliers 2, 3, 4.
    /// </summary>
    public void StartComboGauge(){
        if(isComboGauge){
            realComboTime = MaxTimeAttackComboTime;
            comboGauge.sliderValue = realComboTime / MaxTimeAttackComboTime;
            TimeAttackComboCount ++;
                  
            TimeAttackComboLimit();
            return;
        }else{
            TimeAttackComboCount = 1;
            isComboGauge = true;
            
            NGUITools.SetActive(comboGauge.gameObject, true);
            StartCoroutine(OnComboGauge());
        }
    }

    /// <summary>
    /// Ends any combo at once. In Mission it does nothing, so a combo there ends only when the
    /// gauge runs out.
    /// </summary>
    private void StopComboGauge(){
        if(GameMgr.self.gameType == GameType.Mission)
            return;
        isComboGauge = false;
        TimeAttackComboCount = 0;
        NGUITools.SetActive(comboGauge.gameObject, false);
        comboCountSprite.gameObject.SetActive(false);
        feverTimeObj.StopFeverTime();
        
        feverTimeObj.gameObject.SetActive(false);


        SoundManager.Instance.StopAudioClipLoop(SoundType.ComboStarLoop_01);
        SoundManager.Instance.StopAudioClipLoop(SoundType.ComboStarLoop_02);
    }

    /// <summary>
    /// Caps the count at 4. From 2 up it shows the gauge, the fever effect and the count sprite and
    /// starts both combo sound loops.
    /// </summary>
    private void TimeAttackComboLimit(){
        if(TimeAttackComboCount >= 4){
            TimeAttackComboCount = 4;
        }

        if(TimeAttackComboCount >= 2) {
            NGUITools.SetActive(comboGauge.gameObject, true);
            feverTimeObj.gameObject.SetActive(true);
            feverTimeObj.StartFeverTime();
            comboCountSprite.gameObject.SetActive(true);
            comboCountSprite.SetComboCount(TimeAttackComboCount);

            SoundManager.Instance.PlayAudioClipLoop(SoundType.ComboStarLoop_01);
            SoundManager.Instance.PlayAudioClipLoop(SoundType.ComboStarLoop_02);
        }
    }

    public UISlider comboGauge;
    public ComboCount comboCountSprite;
    public GameObject comboCount10Sprite;
    public FeverTimeObj feverTimeObj;
    private bool isComboGauge;
    private float realComboTime;
    
    /// <summary>
    /// Drains the gauge in 0.1-second steps while isComboGauge holds. At zero it clears the combo
    /// the same way StopComboGauge does, even in Mission; StopComboGauge ends this loop at the next
    /// tick by clearing isComboGauge.
    /// </summary>
    private IEnumerator OnComboGauge() {
        realComboTime = MaxTimeAttackComboTime;
        comboGauge.sliderValue = realComboTime / MaxTimeAttackComboTime;
        while(isComboGauge){
            yield return new WaitForSeconds(SubComboTime);

            realComboTime -= SubComboTime;
            if(realComboTime <= 0f) {
                isComboGauge = false;
                TimeAttackComboCount = 0;

                NGUITools.SetActive(comboGauge.gameObject, false);

                comboCountSprite.gameObject.SetActive(false);
                feverTimeObj.StopFeverTime();
                feverTimeObj.gameObject.SetActive(false);

                SoundManager.Instance.StopAudioClipLoop(SoundType.ComboStarLoop_01);
                SoundManager.Instance.StopAudioClipLoop(SoundType.ComboStarLoop_02);
            } else {
                comboGauge.sliderValue = realComboTime / MaxTimeAttackComboTime;
            }
        }
    }

    public CardModel chanceCard;
    public ChanceCardUI chanceCardUI;
    CardModel chanceCardRef;
    
    /// <summary>
    /// Marks one random face-up card as the chance card and shows it in chanceCardUI. It returns if
    /// the UI is already up or no row has a visible card; the return inside ForEach only ends that
    /// one delegate call. Rows are drawn at random until one has visible cards, and the card index
    /// falls among that row's top GetVisibleCardCount cards. Example: 9 cards with 3 visible picks
    /// from indexes 6 to 8.
    /// </summary>
    public void StartChanceCard() {
        if(NGUITools.GetActive(chanceCardUI.gameObject))
            return;

        bool isVisibleCard = false;
        rowDecks.ForEach(delegate(Deck obj) {
            if(obj.Cards.Count > 0 && obj.GetVisibleCardCount() > 0) {
                isVisibleCard = true;
                return;
            }
        });

        if(!isVisibleCard)
            return;

        ResetChanceCard();
        int findDeckNumber = 0;
        int enableCount = 0;
        while(true) {
            findDeckNumber = UnityEngine.Random.Range(0, 7);
            if(rowDecks[findDeckNumber].GetVisibleCardCount() > 0) {
                enableCount = rowDecks[findDeckNumber].GetVisibleCardCount();
                break;
            }
        }
        int cardIndex = UnityEngine.Random.Range(rowDecks[findDeckNumber].Cards.Count - enableCount, rowDecks[findDeckNumber].Cards.Count);

        chanceCardRef = GetCardShape(rowDecks[findDeckNumber].Cards[cardIndex]);
        chanceCardRef.SetChanceCard(true);
        chanceCard.gameObject.SetActive(true);

        if(rowDecks[findDeckNumber].Cards[cardIndex].Visible){
            chanceCard.SetChanceCardUIVisible(rowDecks[findDeckNumber].Cards[cardIndex]);
            chanceCard.animation.Play("CardOpen");
        }else{
            chanceCard.animation.Play("CardClose");
        }

        NGUITools.SetActive(chanceCardUI.gameObject, true);
        RowDecksPosReadjust();
    }

    /// <summary>
    /// Clears the chance flag on the marked card, if any, and hides the chance card and its UI.
    /// </summary>
    public void ResetChanceCard() {
        if(chanceCardRef != null) {
            chanceCardRef.SetChanceCard(false);
            chanceCardRef = null;
        }
        chanceCard.gameObject.SetActive(false);
        NGUITools.SetActive(chanceCardUI.gameObject, false);
    }

    /// <summary>
    /// Spacing value for a row: 1.7 for rows 4 to 6 while a chance card is marked, otherwise 3.
    /// </summary>
    public float GetChanceCardPosReadJust(DeckModel deckModel){
        if(chanceCardRef != null && rowDecks.IndexOf(deckModel.Deck) >= 4)
            return 1.7f;

        return 3f;
    }

    public BonusPointNotiUI notiUI;
    /// <summary>
    /// Shows the bonus notice in TimeAttack with the combo multiplier, or in HighScore with a fixed
    /// 2. A multiplier of 1 shows nothing.
    /// </summary>
    public void OpenBonusPointNotiUI() {
        GameType gameType = GameMgr.self.gameType;
        if(gameType != GameType.TimeAttack && gameType != GameType.HighScore)
            return;

        int count = 1;
        if(gameType == GameType.TimeAttack) {
            count = GetTimeAttackComboCount();
        }else{
            count = 2;
        }

        if(count <= 1)
            return;

        NGUITools.SetActive(notiUI.gameObject, true);
        notiUI.OpenNotiUI(GameMgr.self.gameType, count);
    }

    /// <summary>
    /// Latches isMedalSubtraction on the first call; later calls do nothing.
    /// </summary>
    public void OnMedalSubtraction() {
        if(isMedalSubtraction)
            return;
        isMedalSubtraction = true;
    }

    /// <summary>
    /// Only HighScore tracks the joker. It is true while JokerDeck still holds it or any row
    /// contains a joker; jokers already in stacks are not counted.
    /// </summary>
    public bool IsRemainJokerCard() {
        if(GameMgr.self.gameType != GameType.HighScore)
            return false;
        if(JokerDeck == null || JokerDeck.Deck == null)
            return false;
        if(JokerDeck.Deck.Cards.Count > 0)
            return true;

        for(int i = 0; i < rowDecks.Count; i++){
            for(int j = 0; j < rowDecks[i].Cards.Count; j++){
                if(rowDecks[i].Cards[j].Rank == CardRank.Joker)
                    return true;
            }
        }

        return false;
    }
}
