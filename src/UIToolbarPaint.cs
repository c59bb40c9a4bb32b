using UnityEngine;
using System;
using System.Collections.Generic;

public class UIToolbarPaint : UIToolbar {
    
    UITextureSample newSample;
    /// <summary>
    /// Keys sort with the default string comparer, so tabs appear in that order of category name,
    /// not theme order.
    /// </summary>
    SortedDictionary <string, List<MeshMaterial>> categories = new SortedDictionary <string, List<MeshMaterial>> ();
    public List <UITextureSample> samples = new List<UITextureSample> ();
    
    // Populate the bar of tabs
    public override void PopulateInitial () {
        
        categories.Clear ();
        string defaultCat = string.Empty; 
        int defaultMaterial = -1;
        
        // We take this opportunity to separate out the categories from the Theme
        foreach (MeshMaterial material in ThemeManager.inst.currentTheme.meshMaterials) {
            
            // Upper-casing merges categories that differ only by case into a single tab.
            string category = material.category.ToString().ToUpper ();
            
            // Look for any defaults set from the Theme 
            if (material.def) {
                // If several materials are marked default, the last one wins. Without any,
                // defaultCat stays empty and defaultMaterial stays -1.
                defaultCat = category;
                defaultMaterial = ThemeManager.inst.currentTheme.meshMaterials.IndexOf (material);
                // This will help us with highlighting the right tile when we open the window up
                if (LevelManager.inst != null) {
                    // Same index space as materialID in PopulateSamples, so the default tile
                    // matches isCurrent there.
                    LevelManager.inst.currentMeshID = defaultMaterial;
                    LevelManager.inst.lastMeshID = defaultMaterial;
                }
            }
            
            // If we don't already have the category as a key, then make it...
            if (!categories.ContainsKey (category)) {
                categories.Add (category, new List<MeshMaterial> ());
            }
            categories[category].Add (material);
        }
        
        int tabCount = 0;
        foreach (string tab in categories.Keys) {
            
            // Show the tabs that we have populated items for
            if (tabCount < tabsList.Count) {
                // Highlight the tab with the default paint
                bool isForceActive = (defaultCat == tab && cachedTabItem == null) || 
                    (cachedTabItem != null && cachedTabItem.name == tab);
                
                tabsList[tabCount].SetVisualState (true);
                tabsList[tabCount].SetDetails (tab, tabCount, isForceActive);
                
                tabCount ++;
            }

        }
        
        // Hide the left over tabs that aren't needed
        if (tabCount < tabsList.Count) {
            for (int i = tabCount; i < tabsList.Count; i ++) {
                tabsList[i].SetVisualState (false);
            }
        }
        
        initialised = true;
    }
    
    // Populate the palette of options based on which tab is chosen
    public override void PopulateSamples () {
        
        if (rootOpen) {
            
            populatingSamples = true;
            
            // Separate out the correct category
            if (categories.ContainsKey (cachedTabItem.tabName)) {
                UIControllerKeys activeUI = null;
                
                int counter = 0;
                foreach (MeshMaterial material in categories[cachedTabItem.tabName]) {

                    // Hidden materials use no slot, and visible ones past the pool size are
                    // dropped.
                    if (!material.hide && counter < samples.Count) {
                        // Try to pull from the pre created pool of samples
                        newSample = samples[counter];

                        if (newSample != null) {
                            int materialID = ThemeManager.inst.currentTheme.meshMaterials.IndexOf (material);
                            bool isCurrent = LevelManager.inst.currentMeshID == materialID;
                            
                            // Plug in the sample details
                            newSample.SetVisualState (true);
                            newSample.SetSample (material.material, materialID, 0, isCurrent, material.description);
                            
                            // Quick hack to tint the items...
                            if (material.stripPriority < MeshPriotiry.None) {
                                newSample.SetColorTint (material.stripPriority);
                            }
                            
                            newSample.keys.Awake ();
                            if (isCurrent) {
                                activeUI = newSample.keys;
                            }  

                        } else {
                            Debug.Log ("Counter: " + counter);
                        }
                        // A null slot still uses up its index, so the following material goes into
                        // the next slot.
                        counter ++;
                    }
                }
                
                // If we didn't use all the samples, we want to disable the left over items so they aren't displayed
                if (counter < samples.Count) {
                    for (int i = counter; i < samples.Count; i ++) {
                        samples [i].SetVisualState (false);
                    }
                }
                
                // Set the controller to the currently selected item, or the first item
                if (activeUI != null) {
                    container.SetCurrentControl (activeUI);
                }
                 else if (container.currentControl == null && samples[0] != null) { 
                    container.SetCurrentControl (samples[0].keys);
                }
                     
            }
            
            dragPanel.ResetPosition ();
            ClampControllerKey ();
            
            populatingSamples = false;
        }
        
    }

}
