/*
 * Shows what a unit, region or structure is worth to each concerned side, one side at a time:
 * victory points, treasury, tension index and end-game victory points. Each set overload records
 * the subject and builds infoSides, the sides that have values for it. If there are any, it loads
 * icons, picks the starting side and fills the values; otherwise it hides the object. shiftSide
 * steps through infoSides in a cycle. currentSideIsOwner decides whether loss or conquest figures
 * are shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class InfoWindowResources : MonoBehaviour {
	public GameObject shiftButton;
	public GameObject lossIcon;
	public GameObject deathIcon;
	public GameObject conquestIcon;
	public Image vpIcon;
	public Image treasuryIcon;
	public Image tensionIndexIcon;
	public Image endGameVPIcon;
	public Image currentFlag;
	public Image shiftButtonBackground;
	public Image background;
	public Text vpValue;
	public Text treasuryValue;
	public Text tensionIndexValue;
	public Text endGameVPValue;

	// shift behaviour
	protected List<NationSide> infoSides;
	/// <summary>
	/// Returns null whenever sideIndex is outside infoSides, so the fill methods return early
	/// instead of indexing out of range.
	/// </summary>
	protected NationSide currentSide { get { if(sideIndex < 0 || infoSides == null || sideIndex > infoSides.Count-1) return null; return infoSides[sideIndex]; } }
	protected NationSide ownerSide;
	protected int sideIndex;
	/// <summary>
	/// A null ownerSide makes every displayed side count as a non-owner.
	/// </summary>
	protected bool currentSideIsOwner { get { return ownerSide != null && ownerSide == currentSide; } }

	/// <summary>
	/// A successful set leaves exactly one of these non-null. setForCurrentSide checks them in
	/// unit, region, structure order.
	/// </summary>
	protected Unit currentUnit;
	protected Region currentRegion;
	protected Structure currentStructure;
	
	private void Awake() {
		// Treasury fields are hidden once, in Awake; nothing in this class turns them back on.
		if(GM.currentScenario.hideTreasury) {
			treasuryIcon.gameObject.SetActive(false);
			treasuryValue.gameObject.SetActive(false);
		}
	}
	protected bool isConfigured() {
		// Every listed inspector reference must be assigned. Otherwise an error is logged and the
		// set call returns without changing anything.
		bool configured = vpIcon != null && treasuryIcon != null && tensionIndexIcon != null && endGameVPIcon != null && currentFlag != null
			&& lossIcon != null && deathIcon != null && conquestIcon != null 
			&& shiftButtonBackground != null && background != null 
			&& vpValue != null && treasuryValue != null && tensionIndexValue != null && endGameVPValue;
		if(!configured) Debug.LogError("InfoWindowResources not configured properly : assign all properties in Unity's inspector");
		return configured;
	}
	public void set(Unit unit) {
		if(unit == null || !isConfigured()) return;
		
		this.currentUnit = unit;
		this.currentRegion = null;
		this.currentStructure = null;
		
		// For units only the death icon shows; the unit fill path never touches the loss or
		// conquest icons.
		this.conquestIcon.SetActive(false);
		this.deathIcon.SetActive(true);
		this.lossIcon.SetActive(false);

		if(this.infoSides == null) this.infoSides = new List<NationSide>();
		else this.infoSides.Clear();
		this.ownerSide = GM.nationSides.sideFor(unit.Nation);
		// With no owner side, infoSides stays empty and the method returns before hiding the
		// object or rewriting values, so the old figures remain.
		if(this.ownerSide == null) {
			return;
		}
		
		// list the sides for which this actor provides resources
		if(this.currentUnit.HasValueForOwner) this.infoSides.Add(this.ownerSide);
		if(!ListUtil.isNullOrEmpty(this.currentUnit.KillerSideGains)) {
			for(int i = 0; i < this.currentUnit.KillerSideGains.Count; ++i) {
				NationSide killerSide = this.currentUnit.KillerSideGains[i].side;
				if(killerSide != null && killerSide != null && !this.infoSides.Contains(killerSide))
					this.infoSides.Add(killerSide);
			}
		}
		// The order matters: setBaseIcons needs ownerSide, setCommon picks sideIndex, and only
		// then can the fill read currentSide.
		if(this.infoSides.Count > 0) {
			this.setBaseIcons();
			this.setCommon();
			this.setForCurrentSide();
		} else {
			this.gameObject.SetActive(false);
		}
	}
	public void set(Region region) {
		if(region == null || !isConfigured()) return;

		this.currentUnit = null;
		this.currentRegion = region;
		this.currentStructure = null;

		this.deathIcon.SetActive(false);

		// The region's nationSide may be null. In that case no loss entry can match, and every
		// side shows conquest figures.
		this.ownerSide = region.nationSide;
		if(this.infoSides == null) this.infoSides = new List<NationSide>();
		else this.infoSides.Clear();
		if(!ListUtil.isNullOrEmpty(this.currentRegion.conquestResourcesTension)) {
			for(int i = 0; i < this.currentRegion.conquestResourcesTension.Count; ++i) {
				NationSide side = this.currentRegion.conquestResourcesTension[i].side;
				// Conquest entries count only for non-owners, loss entries only for the owner, and
				// end-game entries for any side, with duplicates skipped. For example, owner A
				// with conquest [A, B], loss [A] and end-game [C] gives [B, A, C].
				if(side != this.ownerSide && side != null && side != null && !this.infoSides.Contains(side))
					this.infoSides.Add(side);
			}
		}
		if(!ListUtil.isNullOrEmpty(this.currentRegion.lossResourcesTension)) {
			for(int i = 0; i < this.currentRegion.lossResourcesTension.Count; ++i) {
				NationSide side = this.currentRegion.lossResourcesTension[i].side;
				if(side == this.ownerSide && side != null && side != null && !this.infoSides.Contains(side))
					this.infoSides.Add(side);
			}
		}
		if(!ListUtil.isNullOrEmpty(this.currentRegion.endGameResourcesTension)) {
			for(int i = 0; i < this.currentRegion.endGameResourcesTension.Count; ++i) {
				NationSide side = this.currentRegion.endGameResourcesTension[i].side;
				if(side != null && side != null && !this.infoSides.Contains(side))
					this.infoSides.Add(side);
			}
		}
		if(this.infoSides.Count > 0) {
			this.setBaseIcons();
			this.setCommon();
			this.setForCurrentSide();
		} else {
			this.gameObject.SetActive(false);
		}
	}
	public void set(Structure structure) {
		if(structure == null || !isConfigured()) return;

		this.currentUnit = null;
		this.currentRegion = null;
		this.currentStructure = structure;

		this.deathIcon.SetActive(false);

		this.ownerSide = GM.nationSides.sideFor(structure.Nation);
		if(this.infoSides == null) this.infoSides = new List<NationSide>();
		else this.infoSides.Clear();
		// Uses the same rules as for regions, applied to the structure's lists and to the side
		// found for its nation.
		if(!ListUtil.isNullOrEmpty(this.currentStructure.ConquestResourcesTension)) {
			for(int i = 0; i < this.currentStructure.ConquestResourcesTension.Count; ++i) {
				NationSide side = this.currentStructure.ConquestResourcesTension[i].side;
				if(side != this.ownerSide && side != null && side != null && !this.infoSides.Contains(side))
					this.infoSides.Add(side);
			}
		}
		if(!ListUtil.isNullOrEmpty(this.currentStructure.LossResourcesTension)) {
			for(int i = 0; i < this.currentStructure.LossResourcesTension.Count; ++i) {
				NationSide side = this.currentStructure.LossResourcesTension[i].side;
				if(side == this.ownerSide && side != null && side != null && !this.infoSides.Contains(side))
					this.infoSides.Add(side);
			}
		}
		if(!ListUtil.isNullOrEmpty(this.currentStructure.EndGameResourcesTension)) {
			for(int i = 0; i < this.currentStructure.EndGameResourcesTension.Count; ++i) {
				NationSide side = this.currentStructure.EndGameResourcesTension[i].side;
				if(side != null && side != null && !this.infoSides.Contains(side))
					this.infoSides.Add(side);
			}
		}
		if(this.infoSides.Count > 0) {
			this.setBaseIcons();
			this.setCommon();
			this.setForCurrentSide();
		} else {
			this.gameObject.SetActive(false);
		}
	}
	protected void setForCurrentSide() {
		this.setColors();
		this.setFlag();
		
		if(currentUnit != null) {
			this.setUnitForCurrentSide();
		} else if(currentRegion != null) {
			this.setRegionForCurrentSide();
		} else if(currentStructure != null) {
			this.setStructureForCurrentSide();
		}
	}
	protected void setUnitForCurrentSide() {
		if(this.currentSide == null || this.currentUnit == null) return;

		if(this.currentSideIsOwner) {
			// For the owner, the kill losses are passed negated to intToDeltaString, the survival
			// gain fills the end-game column, and tension stays 0.
			this.vpValue.text = TextUtil.intToDeltaString(-this.currentUnit.OnKilledVpLoss);
			this.treasuryValue.text = TextUtil.intToDeltaString(-this.currentUnit.OnKilledGoldLoss);
			this.endGameVPValue.text = TextUtil.intToDeltaString(this.currentUnit.OnSurvivalVpGain);
			this.tensionIndexValue.text = "0";
		} else {
			// A default UnitEliminationGains whose side is still null means the displayed side has
			// no entry, so its values show 0.
			UnitEliminationGains ueg = new UnitEliminationGains();
			for(int i = 0; i < this.currentUnit.KillerSideGains.Count; ++i) {
				if(this.currentUnit.KillerSideGains[i].side == this.currentSide) {
					ueg = this.currentUnit.KillerSideGains[i];
					break;
				}
			}
			if(ueg.side == null) {
				this.vpValue.text = "0";
				this.treasuryValue.text = "0";
			} else {
				this.vpValue.text = TextUtil.intToDeltaString(ueg.resources.victoryPoints);
				this.treasuryValue.text = TextUtil.intToDeltaString(ueg.resources.gold);
			}
			this.tensionIndexValue.text = "0";
			this.endGameVPValue.text = "0";
		}
	}
	protected void setRegionForCurrentSide() {
		if(this.currentSide == null || this.currentRegion == null) return;

		this.lossIcon.SetActive(this.currentSideIsOwner);
		this.conquestIcon.SetActive(!this.currentSideIsOwner);

		SideResourcesTension srt;
		// The owner sees loss figures and other sides see conquest figures. A result whose side is
		// not the displayed side is shown as zeros.
		if(this.currentSideIsOwner) {
			srt = this.currentRegion.lossResources(this.currentSide);
			if(srt.side != this.currentSide) {
				this.vpValue.text = "0";
				this.treasuryValue.text = "0";
				this.tensionIndexValue.text = "0";
			} else {
				this.vpValue.text = TextUtil.intToDeltaString(srt.vpChange);
				this.treasuryValue.text = TextUtil.intToDeltaString(srt.goldChange);
				this.tensionIndexValue.text = TextUtil.intToDeltaString(srt.tiChange);
			}
		} else {
			srt = this.currentRegion.conquestResources(this.currentSide);
			if(srt.side != this.currentSide) {
				this.vpValue.text = "0";
				this.treasuryValue.text = "0";
				this.tensionIndexValue.text = "0";
			} else {
				this.vpValue.text = TextUtil.intToDeltaString(srt.vpChange);
				this.treasuryValue.text = TextUtil.intToDeltaString(srt.goldChange);
				this.tensionIndexValue.text = TextUtil.intToDeltaString(srt.tiChange);
			}
		}
		// End-game VP is shown for every side, using only vpChange.
		srt = this.currentRegion.endGameResources(this.currentSide);
		if(srt.side != this.currentSide) {
			this.endGameVPValue.text = "0";
		} else {
			this.endGameVPValue.text = TextUtil.intToDeltaString(srt.vpChange);
		}
	}
	protected void setStructureForCurrentSide() {
		if(this.currentSide == null || this.currentStructure == null) return;
		
		this.lossIcon.SetActive(this.currentSideIsOwner);
		this.conquestIcon.SetActive(!this.currentSideIsOwner);
		
		SideResourcesTension srt;
		if(this.currentSideIsOwner) {
			srt = this.currentStructure.LossResources(this.currentSide);
			if(srt.side != this.currentSide) {
				this.vpValue.text = "0";
				this.treasuryValue.text = "0";
				this.tensionIndexValue.text = "0";
			} else {
				this.vpValue.text = TextUtil.intToDeltaString(srt.vpChange);
				this.treasuryValue.text = TextUtil.intToDeltaString(srt.goldChange);
				this.tensionIndexValue.text = TextUtil.intToDeltaString(srt.tiChange);
			}
		} else {
			srt = this.currentStructure.ConquestResources(this.currentSide);
			if(srt.side != this.currentSide) {
				this.vpValue.text = "0";
				this.treasuryValue.text = "0";
				this.tensionIndexValue.text = "0";
			} else {
				this.vpValue.text = TextUtil.intToDeltaString(srt.vpChange);
				this.treasuryValue.text = TextUtil.intToDeltaString(srt.goldChange);
				this.tensionIndexValue.text = TextUtil.intToDeltaString(srt.tiChange);
			}
		}
		srt = this.currentStructure.EndGameResources(this.currentSide);
		if(srt.side != this.currentSide) {
			this.endGameVPValue.text = "0";
		} else {
			this.endGameVPValue.text = TextUtil.intToDeltaString(srt.vpChange);
		}
	}
	protected void setCommon() {
		// With two or more sides, the shift button appears and the start side is chosen in this
		// order: the current player's listed side if that player is not a computer, then the last
		// listed side whose player is a local human, then index 0.
		if(infoSides.Count >= 2) {
			this.shiftButton.gameObject.SetActive(true);
			NationSide playerSide;
			bool foundVisibleSide = false;
			if(!GM.players.current.isComputer) {
				playerSide = GM.players.current.nationSide;
				if(infoSides.Contains(playerSide)) {
					foundVisibleSide = true;
					sideIndex = this.infoSides.IndexOf(playerSide);
				}
			}
			if(!foundVisibleSide) {
				for(int i = 0; i < this.infoSides.Count; ++i) {
					Player p = GM.players.with(infoSides[i]);
					if(p != null && GM.sc.isLocalHuman(p)) {
						foundVisibleSide = true;
						sideIndex = i;
					}
				}
			}
			if(!foundVisibleSide) sideIndex = 0;
		} else {
			this.shiftButton.gameObject.SetActive(false);
			sideIndex = 0;
		}
	}
	protected void setColors() {
		if(this.currentSide == null) return;
		this.background.color = this.currentSide.sideColor;
		// The shift button shows the colour of the side it will switch to.
		this.shiftButtonBackground.color = infoSides[this.nextSideIndex()].sideColor;
	}
	protected void setFlag() {
		if(this.currentSide == null) return;
		Sprite sprite = AM.loadSprite(GM.currentScenario.pathToScenarioGraphx(this.currentSide.flag));
		if(sprite != null) this.currentFlag.sprite = sprite;
	}
	protected void setBaseIcons() {
		if(this.ownerSide == null) return;
		// Both VP icons share one sprite. The treasury icon comes from the owner's main nation, so
		// it does not change when shifting sides.
		Sprite sprite = AM.loadSprite(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP));
		if(sprite != null) {
			this.vpIcon.sprite = sprite;
			this.endGameVPIcon.sprite = sprite;
		}
		sprite = AM.loadSprite(GM.currentScenario.pathToNationsGraphx(this.ownerSide.mainNation.treasuryIcon));
		if(sprite != null) this.treasuryIcon.sprite = sprite;
		sprite = AM.loadSprite(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.tensionIndexIcon));
		if(sprite != null) this.tensionIndexIcon.sprite = sprite;
	}

	public void shiftSide() {
		// setCommon is not rerun here, so sideIndex simply advances from its current value.
		sideIndex = this.nextSideIndex();
		this.setForCurrentSide();
	}
	public int nextSideIndex() { 
		// Wraps to 0 after the last side; with three sides, index 2 gives 0 and index 1 gives 2.
		if(this.infoSides.Count == 1) return 0;
		if(sideIndex == this.infoSides.Count-1) return 0; 
		return sideIndex + 1; 
	}
}
