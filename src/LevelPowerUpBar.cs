/*
 * Works out which board tokens the active level power-up would hit under the hovered token, and
 * stores them in TokensAfetados for other code to read. Update empties the list while no power-up
 * is active (null or destroyed). It rebuilds the list only when Board.board.TokenMouseOver differs
 * from TokenEmFoco, so the list holds steady while the pointer rests on one token. Wand and Hammer
 * reach further as the power-up's saved Level rises: left and right neighbours from level 2, and
 * above and below from level 3. Lightning gathers matching tokens from the whole board. Lookups by
 * power-up kind scan LevelPowerUpList for the first match and return null if none matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPowerUpBar : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it refers to the LevelPowerUpBar that woke last.
	/// </summary>
	public static LevelPowerUpBar instance;
	public LevelPowerUp ActivePowerUp;
	public Token TokenEmFoco;
	public CanvasGroup Help;
	public TMPro.TextMeshProUGUI HelpDescription;
	public List<Token> TokensAfetados = new List<Token>();
	public List<LevelPowerUp> LevelPowerUpList = new List<LevelPowerUp>();

	/// <summary>
	/// Returns the first entry whose PowerUp matches, or null when none does.
	/// </summary>
	public LevelPowerUp getLevelPowerUp(LevelPowerUps _PowerUp){
		foreach (LevelPowerUp item in LevelPowerUpList) {
			if (item.PowerUp == _PowerUp) {
				return item;
			}
		}

		return null;
	}

	void Awake() {
		instance = this;		
	}

	// Use this for initialization
	void Start(){

	}
	
	// Update is called once per frame
	void Update(){
		if (ActivePowerUp == null || !ActivePowerUp) {
			TokensAfetados.Clear ();
		}

		if(Main.main.MainConfig.CheatMode ){
			if (Input.GetKeyDown (KeyCode.U)) {
				foreach (var item in LevelPowerUpList) {
					item.PowerUpSave.Unlocked = true;
					item.PowerUpSave.Level++;
					// Level cycles through 1, 2 and 3: a saved level of 3 becomes 4 here and wraps
					// to 1.
					if (item.PowerUpSave.Level > 3) {
						item.PowerUpSave.Level = 1;
					}
					item.gameObject.SetActive (true);
				}
			}
		}

		// TokenEmFoco is updated even when the new hover is null, and the list is then left empty.
		if(Board.board.TokenMouseOver != TokenEmFoco && ActivePowerUp != null && ActivePowerUp){
			TokensAfetados.Clear ();
			TokenEmFoco = Board.board.TokenMouseOver;
			if (TokenEmFoco) {
				switch (ActivePowerUp.PowerUp) {
				case LevelPowerUps.Wand:
					// Wand takes only plain tokens that no obstacle pattern holds, for the hovered
					// token and for each neighbour alike.
					if (TokenEmFoco.Info.TipoToken == TipoToken.Token && TokenEmFoco.PresoPattern == TabObstacle.None) {
						TokensAfetados.Add (TokenEmFoco);

						Token tkprox;
						if(ActivePowerUp.PowerUpSave.Level >= 2){
							// Level 2 and up add the tokens one column to the left and right; a
							// null from the board lookup is skipped.
							tkprox = Board.board.BoardTokenInColunaLinha (TokenEmFoco.AnexadoEm.Coluna - 1, TokenEmFoco.AnexadoEm.Linha);
							if(tkprox != null && tkprox.Info.TipoToken == TipoToken.Token && tkprox.PresoPattern == TabObstacle.None){
								TokensAfetados.Add (tkprox);
							}
							tkprox = Board.board.BoardTokenInColunaLinha (TokenEmFoco.AnexadoEm.Coluna + 1, TokenEmFoco.AnexadoEm.Linha);
							if(tkprox != null && tkprox.Info.TipoToken == TipoToken.Token && tkprox.PresoPattern == TabObstacle.None){
								TokensAfetados.Add (tkprox);
							}
						}

						// Level 3 adds the tokens in the rows above and below. The Linha - 1 token
						// is inserted at the front, so with all four neighbours valid the list
						// reads Linha-1, focus, left, right, Linha+1.
						if(ActivePowerUp.PowerUpSave.Level >= 3){
							tkprox = Board.board.BoardTokenInColunaLinha (TokenEmFoco.AnexadoEm.Coluna, TokenEmFoco.AnexadoEm.Linha - 1);
							if(tkprox != null && tkprox.Info.TipoToken == TipoToken.Token && tkprox.PresoPattern == TabObstacle.None){
								TokensAfetados.Insert(0, tkprox);
							}
							tkprox = Board.board.BoardTokenInColunaLinha (TokenEmFoco.AnexadoEm.Coluna, TokenEmFoco.AnexadoEm.Linha + 1);
							if(tkprox != null && tkprox.Info.TipoToken == TipoToken.Token && tkprox.PresoPattern == TabObstacle.None){
								TokensAfetados.Add (tkprox);
							}
						}

					}
					break;
				// Whirlwind collects nothing, so its list stays empty.
				case LevelPowerUps.Whirlwind:
				break;
				case LevelPowerUps.Hammer:
					// The hovered token qualifies as Rock, Gate, Metal, any type from GateTriangle
					// through GateStar (a range test on the enum's declared order), or a token
					// held by Chain or Ice.
					if ((TokenEmFoco.Info.TipoToken == TipoToken.Rock) || 
						(TokenEmFoco.Info.TipoToken == TipoToken.Gate) ||
						(TokenEmFoco.Info.TipoToken == TipoToken.Metal) ||
						(TokenEmFoco.PresoPattern == TabObstacle.Chain) || 
						(TokenEmFoco.PresoPattern == TabObstacle.Ice)  || 
						(TokenEmFoco.Info.TipoToken >= TipoToken.GateTriangle && 
							TokenEmFoco.Info.TipoToken <= TipoToken.GateStar)) {

						TokensAfetados.Add (TokenEmFoco);

						Token tkprox;
						// Neighbours qualify only as Rock, Gate or the GateTriangle..GateStar
						// range; Metal, Chain and Ice count only for the hovered token itself. As
						// with Wand, the Linha - 1 neighbour is put first.
						if(ActivePowerUp.PowerUpSave.Level >= 2){
							tkprox = Board.board.BoardTokenInColunaLinha (TokenEmFoco.AnexadoEm.Coluna - 1, TokenEmFoco.AnexadoEm.Linha);
							if(tkprox != null){
								if( tkprox.Info.TipoToken == TipoToken.Rock ||
									tkprox.Info.TipoToken == TipoToken.Gate || 
									(tkprox.Info.TipoToken >= TipoToken.GateTriangle && 
										tkprox.Info.TipoToken <= TipoToken.GateStar)){
									TokensAfetados.Add (tkprox);
								}
							}
							tkprox = Board.board.BoardTokenInColunaLinha (TokenEmFoco.AnexadoEm.Coluna + 1, TokenEmFoco.AnexadoEm.Linha);
							if(tkprox != null){
								if( tkprox.Info.TipoToken == TipoToken.Rock ||
									tkprox.Info.TipoToken == TipoToken.Gate || 
									(tkprox.Info.TipoToken >= TipoToken.GateTriangle && 
										tkprox.Info.TipoToken <= TipoToken.GateStar)){
									TokensAfetados.Add (tkprox);
								}
							}
						}
						
						if(ActivePowerUp.PowerUpSave.Level >= 3){
							tkprox = Board.board.BoardTokenInColunaLinha (TokenEmFoco.AnexadoEm.Coluna, TokenEmFoco.AnexadoEm.Linha - 1);
							if(tkprox != null){
								if( tkprox.Info.TipoToken == TipoToken.Rock ||
									tkprox.Info.TipoToken == TipoToken.Gate || 
									(tkprox.Info.TipoToken >= TipoToken.GateTriangle && 
									tkprox.Info.TipoToken <= TipoToken.GateStar)){
									TokensAfetados.Insert(0, tkprox);
								}
							}
							tkprox = Board.board.BoardTokenInColunaLinha (TokenEmFoco.AnexadoEm.Coluna, TokenEmFoco.AnexadoEm.Linha + 1);
							if(tkprox != null){
								if( tkprox.Info.TipoToken == TipoToken.Rock ||
									tkprox.Info.TipoToken == TipoToken.Gate || 
									(tkprox.Info.TipoToken >= TipoToken.GateTriangle && 
									tkprox.Info.TipoToken <= TipoToken.GateStar)){
									TokensAfetados.Add (tkprox);
								}
							}
						}
						
					}
				break;
				case LevelPowerUps.Lightning:
					// Starts only from a plain token that no obstacle pattern holds, then gathers
					// every token on the board that shares its TokenID.
					if (TokenEmFoco.Info.TipoToken == TipoToken.Token && TokenEmFoco.PresoPattern == TabObstacle.None) {
						BoardTab tabs;
						BoardTab[,] elementosDoBoard = Board.board.Tabs;

						// The first array dimension is walked as linha and the second as coluna.
						int lengthBoardLinha = elementosDoBoard.GetLength (0);
						int lengthBoardColuna = elementosDoBoard.GetLength (1);

						for(int linha = 0; linha < lengthBoardLinha; linha++)
						{
							for(int coluna = 0; coluna < lengthBoardColuna; coluna++)
							{
								tabs = elementosDoBoard[linha, coluna];
								// Skips tabs that are invisible or locked, empty, or hold a
								// non-Token type. Unlike the hovered token, gathered tokens are
								// not checked for PresoPattern.
								if(!tabs.IsInvisibleOrLocked() && tabs.Token != null && tabs.Token.TokenID == TokenEmFoco.TokenID && tabs.Token.Info.TipoToken == TipoToken.Token)
								{
									TokensAfetados.Add (tabs.Token);
								}
							}
						}

						// The seed is whole seconds of play time: Time.time 12.2 and 12.7 both
						// give seed 12, and so the same order for the same input list.
						GameUtils.Shuffle<Token> (TokensAfetados, new System.Random ((int)Time.time));

						// If the hovered token was not gathered (for example because its tab
						// counts as invisible or locked), it is appended last; otherwise it keeps
						// its shuffled place.
						if (!TokensAfetados.Contains (TokenEmFoco)) {
							TokensAfetados.Add(TokenEmFoco);
						}
					}
				break;
				}

			}
		}
		
		
		
	}

	/// <summary>
	/// The same first-match scan as getLevelPowerUp. PowerUpUnlocked.Show uses the result without a
	/// null check, so the power-up must be in LevelPowerUpList.
	/// </summary>
	public LevelPowerUp GetPowerUp(LevelPowerUps powerup){
		foreach (LevelPowerUp item in LevelPowerUpList) {
			if (item.PowerUp == powerup) {
				return item;
			}
		}

		return null;
	}
}
