/*
 * Builds a static HTML tech tree: a stylesheet, an index page that shows the whole tree, and one
 * page per unit or research. generateHTMLTechTreeInfo turns the tree field into a unit tree
 * through AISystem and renders it. It fills the body and page templates from Resources, writes
 * tt.css and index.htm, and then calls createTechTreePages. createTechTreePage renders one
 * UnitTreeNode into a page named after its full type name plus ".htm". Every link is built from
 * GetType() in the same way, so links and file names match. The tree and original fields must be
 * filled before either method runs, because this code only reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using CSpaceEngine;
using SpaceTactics35.Properties;
using System.IO;

namespace SpaceTactics35
{
    partial class HTMLTechtreeGenerator
    {
        /// <summary>
        /// Source tree handed to AISystem.generateUnitTree. It is only read here, so it must be
        /// filled before generateHTMLTechTreeInfo is called.
        /// </summary>
        BijectiveDictionary<Type, UnitTreeNode> tree;
        /// <summary>
        /// Maps an upgraded unit type to its tree node. createTechTreePage uses it only to name the
        /// target of each research upgrade, so every type used as an upgrade key must be present
        /// here.
        /// </summary>
        BijectiveDictionary<Type, UnitTreeNode> original;


        /// <summary>
        /// Tree node that renders itself as an HTML link line. It is copied from an existing node
        /// through the base constructor.
        /// </summary>
        class ExtendedUnitTreeNode: UnitTreeNode
        {
            public ExtendedUnitTreeNode(UnitTreeNode utn):base(utn)
            {
            }

            /// <summary>
            /// The link target is the full type name plus ".htm". This is the same name
            /// createTechTreePage uses when it writes that unit's page, so the link resolves to the
            /// generated file.
            /// </summary>
            public override string ToString()
            {
                return String.Format("<a href=\"{0}.htm\">{1}</a><br>", unit.GetType(), unit.getName());
            }
        }

        /// <summary>
        /// Writes the index and the stylesheet, then the per-item pages, in that order. All output
        /// goes to the current working directory.
        /// </summary>
        public void generateHTMLTechTreeInfo()
        {
            // The index is drawn from the generated unit tree rather than directly from the tree
            // field. Its values become the node list that visualizeTechTree renders.
            BijectiveDictionary<Type, UnitTreeNode> unitTree = AISystem.generateUnitTree(null, this.tree);

            List<UnitTreeNode> val = new List<UnitTreeNode>(unitTree.Values);

            string treeHTML = AISystem.visualizeTechTree(val);

            // The index body template gets the rendered tree as argument 0. The page template gets
            // the page title as argument 0 and the body as argument 1, just as createTechTreePage
            // fills it.
            string indexBodyContent = String.Format(Resources.techTreeHTMLIndexBodyTemplate, treeHTML);

            string indexContent = String.Format(Resources.techTreeHTMLPageTemplate, "Space Tactics 3.5 játék egységei és fejlesztései", indexBodyContent);

            // A relative file name, so the file lands in the current working directory.
            // StreamWriter with a path overwrites an existing file of the same name, so each run
            // replaces the earlier output.
            StreamWriter sw = new StreamWriter("tt.css");
            sw.Write(Resources.techTreeHTMLCSS);
            sw.Close();

            StreamWriter sw2 = new StreamWriter("index.htm");
            sw2.Write(indexContent);
            sw2.Close();

            // Runs after index.htm is written, so the index exists even while the linked item
            // pages are still being produced.
            createTechTreePages();
        }

        /// <summary>
        /// Renders one node as a full page. The trainable may be a UnitBase, a Research, both or
        /// neither, and the two "as" casts leave the matching variable null when it does not apply.
        /// The stats and children part appears only for units and the effects part only for
        /// research. The prerequisite and deprecation lists appear for every node.
        /// </summary>
        void createTechTreePage(UnitTreeNode utn)
        {
            ITrainable trainable = utn.unit;
            UnitBase unit = trainable as UnitBase;
            Research research = trainable as Research;
            StringBuilder contentBuilder = new StringBuilder();
            contentBuilder.Append("<h1>");
            contentBuilder.Append(trainable.getName());
            contentBuilder.Append("</h1>");
            // Only UnitBase instances have the stats that make up the table. For a pure Research
            // the whole table and the "creates" list are left out.
            if (unit != null)
            {
                contentBuilder.Append("<h2>Általános infók: </h2>");
                contentBuilder.Append("<table>");
                // The raw cost is wrapped in a Warehouse, and that object's string form is what
                // appears in the table.
                contentBuilder.Append(String.Format("<tr><td>Ár: </td><td>{0} ([ásvány,vas])</td></tr>", new Warehouse(unit.getCost())));
                contentBuilder.Append(String.Format("<tr><td>Max életerő: </td><td>{0} HP</td></tr>", unit.getMaxHitPoints()));
                // Each armor value is shown with a derived damage-reduction percentage, round((1 -
                // 0.97^armor) * 100). For example, armor 10 gives 0.97^10 ≈ 0.737, so 1 - 0.737 =
                // 0.263, shown as "26%". Armor 0 shows "0%". The same formula repeats for fusion,
                // optical and electric armor.
                contentBuilder.Append(String.Format("<tr><td>Normál páncél: </td><td>{0}</td></tr>",
                    unit.getNormalArmor()+"  Arm("+Math.Round((1 - Math.Pow(0.97, unit.getNormalArmor()))*100)+"%)"));
                contentBuilder.Append(String.Format("<tr><td>Fúziós páncél: </td><td>{0} </td></tr>",
                    unit.getFusionArmor()+"  Arm(" + Math.Round((1 - Math.Pow(0.97, unit.getFusionArmor())) * 100) + "%)"));
                contentBuilder.Append(String.Format("<tr><td>Optikai páncél: </td><td>{0} </td></tr>",
                    unit.getOpticalArmor()+"  Arm(" + Math.Round((1 - Math.Pow(0.97, unit.getOpticalArmor())) * 100) + "%)"));
                contentBuilder.Append(String.Format("<tr><td>Elektromos páncél: </td><td>{0} </td></tr>",
                    unit.getElectricArmor()+"  Arm(" + Math.Round((1 - Math.Pow(0.97, unit.getElectricArmor())) * 100) + "%)"));
                // A unit without a weapon object shows its own damage and damage type. Otherwise
                // the weapon's name, damage and type are shown instead.
                if (unit.getWeapon() == null)
                {
                    contentBuilder.Append(String.Format("<tr><td>Sebzés: </td><td>{0}</td></tr>", (String.Format("({0} Dmg, {1})",unit.getDamage(), unit.getDamageType()))));
                }
                else
                {
                    contentBuilder.Append(String.Format("<tr><td>Fegyver: </td><td>{0}</td></tr>", (String.Format("{0} ({1} Dmg, {2})", unit.getWeapon().getName(), unit.getWeapon().getDamage(), unit.getWeapon().getDamageType()))));
                }
                contentBuilder.Append(String.Format("<tr><td>Hatótávolság: </td><td>{0}du</td></tr>", unit.getRange()));
                // A cooldown under one second is shown as shots per second, and anything else as
                // seconds of cooldown. For example, 0.25 s becomes "4 lövés/s" and 2 s becomes "2
                // sec cooldown". A zero cooldown is shown as "0 sec cooldown".
                contentBuilder.Append(String.Format("<tr><td>Tűzgyorsaság: </td><td>{0}<sup></sup></td></tr>", 
                    (double)unit.getCooldownTime() > 0 && (double)unit.getCooldownTime() < 1 ?
                    String.Format("{0} lövés/s", Math.Round(1 / (double)unit.getCooldownTime(),3)) :
                    String.Format("{0} sec cooldown", Math.Round((double)unit.getCooldownTime(),3))));
                contentBuilder.Append(String.Format("<tr><td>Lövés kezdeti sebessége: </td><td>{0} du/s</td></tr>", unit.getProjectileSpeed()));
                contentBuilder.Append(String.Format("<tr><td>Látótávolság: </td><td>{0} du</td></tr>", unit.getLineOfSight()));
                contentBuilder.Append(String.Format("<tr><td>Elkészülésének időtartama: </td><td>{0}s</td></tr>", unit.getTrainingTime()));
                // The pattern puts a "+" in front of positive values and keeps up to four
                // decimals, so 2.5 becomes "+2.5" and zero becomes "0". Only argument 0 is used by
                // the format string.
                contentBuilder.Append(String.Format("<tr><td>Gyorsulás: </td><td>{0:+0.####;0.####;0.####} du/s<sup>2</sup></td></tr>", (double)unit.getAcceleration(),3));
                // Up to four decimals with no trailing zeros, so 1.23456 shows as "1.2346" and 2.0
                // shows as "2".
                contentBuilder.Append(String.Format("<tr><td>Fordulási sebesség: </td><td>{0:0.####} s<sup>-1</sup></td></tr>", (double)unit.getTurnSpeed()));
                contentBuilder.Append(String.Format("<tr><td>Dolgozási sebesség: </td><td>{0} Wu/s</td></tr>", unit.getWorkRate()));
                contentBuilder.Append(String.Format("<tr><td>Automatikusan választható célpont: </td><td>{0}</td></tr>", boolToYesNo(unit.isAutoAttackable())));
                contentBuilder.Append(String.Format("<tr><td>Lerakóhely: </td><td>{0}</td></tr>", boolToYesNo(unit.isDepositPlace())));
                contentBuilder.Append(String.Format("<tr><td>Begyűjthető: </td><td>{0}</td></tr>", boolToYesNo(unit.isHarvestable())));
                contentBuilder.Append(String.Format("<tr><td>Belül építik: </td><td>{0}</td></tr>", boolToYesNo(unit.isInternalBuilt())));
                contentBuilder.Append(String.Format("<tr><td>Önmegsemmisítő egység: </td><td>{0}</td></tr>", boolToYesNo(unit.isSelfDestructive())));
                contentBuilder.Append(String.Format("<tr><td>Tud támadni: </td><td>{0}</td></tr>", boolToYesNo(unit.canAttack())));
                contentBuilder.Append(String.Format("<tr><td>Tud építeni: </td><td>{0}</td></tr>", boolToYesNo(unit.canBuild())));
                contentBuilder.Append(String.Format("<tr><td>Tud gyűjteni: </td><td>{0}</td></tr>", boolToYesNo(unit.canHarvest())));
                contentBuilder.Append(String.Format("<tr><td>Oda kell fordnia a célponthoz, hogy lőhesse: </td><td>{0}</td></tr>", boolToYesNo(unit.doesAimNeeded())));
                contentBuilder.Append(String.Format("<tr><td>Tárolókapacítás: </td><td>{0}</td></tr>", unit.getCapacity()));
                // A positive lifetime is shown in seconds. Zero or any negative value is shown as
                // "örök" (forever).
                contentBuilder.Append(String.Format("<tr><td>Élettartam: </td><td>{0}</td></tr>", unit.getLifetime() > 0 ? (String.Format("{0}s", unit.getLifetime())): "örök"));
                contentBuilder.Append(String.Format("<tr><td>Méret: </td><td>{0} du (a kijelölőnégyzet átlójának a fele)</td></tr>", unit.getSize()));
                contentBuilder.Append(String.Format("<tr><td>Kezdeti nyersanyagtartalom: </td><td>{0} [ásvány,vas]</td></tr>", unit.getStartingContent()));
                contentBuilder.Append("</table>");

                contentBuilder.Append("<h2>Létrehozza a következőket:</h2>");
                contentBuilder.Append("<p>");
                // Only children that this unit newly creates or upgrades into are listed. Children
                // reached any other way are skipped.
                foreach (UnitTreeNode childNode in utn.childNodes)
                {
                    if (childNode.wayOfCreation == CreationInfo.NEWLY_CREATED || childNode.wayOfCreation == CreationInfo.UPGRADED)
                    {
                        StringBuilder prerequisitments = new StringBuilder();
                        // The prerequisite list is built only when the child has at least one
                        // prerequisite, so a child with none gets an empty suffix. With two
                        // prerequisites A and B the suffix becomes "(Előfeltételek: A,B)", and
                        // each name links to its own page.
                        if (childNode.prerequisitments.Count > 0)
                        {
                            prerequisitments.Append("(Előfeltételek: ");
                            foreach (Research prerequisite in childNode.prerequisitments)
                            {
                                prerequisitments.Append(String.Format("<a href=\"{0}.htm\">{1}</a>", prerequisite.GetType(), prerequisite.getName()));
                                prerequisitments.Append(",");

                            }
                            // Safe to remove one character here because the Count > 0 check
                            // guarantees at least one link followed by a comma was appended.
                            prerequisitments.Remove(prerequisitments.Length - 1, 1); // Remove last comma.
                            prerequisitments.Append(")");
                        }
                        contentBuilder.Append(String.Format("<a href=\"{0}.htm\">{1}</a> {2}<br>", childNode.unit.GetType(), childNode.unit.getName(), prerequisitments.ToString()));
                    }
                }
                contentBuilder.Append("</p>");
            }
            // A trainable that is both a unit and a research gets this section after the unit
            // section. The effects are listed per upgraded unit type, in the order the upgrade
            // dictionary enumerates them.
            if (research != null)
            {
                contentBuilder.Append("<p>");
                contentBuilder.Append("<b>Hatások:</b>");
                Dictionary<Type, Upgrade> upgrades = research.getUpgrades();
                foreach (KeyValuePair<Type,Upgrade> pair in upgrades)
                {
                    UnitTreeNode targetNode;
                    // The return value of TryGetValue is not checked. The next line dereferences
                    // targetNode, so the upgraded type must be a key of original.
                    original.TryGetValue(pair.Key, out targetNode);
                    contentBuilder.Append(String.Format("<h3>Hatása a {0} nevű egyéségen</h3>", targetNode.unit.getName()));
                    Upgrade up = pair.Value;
                    contentBuilder.Append("<p>");
                    // Numeric bonuses are printed only when they differ from Fixed.ZERO, so an
                    // upgrade lists only what it changes. The "+#;-#;0" pattern asks for an
                    // explicit sign on positive and negative values. The same rule repeats for
                    // every Fixed bonus below.
                    if (up.accelerationBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} gyorsulás<br>", up.accelerationBonus));
                    }
                    // Nullable flags use null for "no change", and only then is a line printed.
                    // The (bool) cast can't fail because null was checked first. True and false
                    // print opposite sentences, and the same three-way rule applies to each flag
                    // below.
                    if (up.aimNeededModification != null)
                    {
                        if ((bool)up.aimNeededModification)
                        {
                            contentBuilder.Append("Be kell céloznia a célpontját majd<br>");
                        }
                        else
                        {
                            contentBuilder.Append("Nem kell becéloznia a célpontját<br>");
                        }
                    }
                    if (up.canAttack != null)
                    {
                        if ((bool)up.canAttack)
                        {
                            contentBuilder.Append("Tud támadni majd<br>");
                        }
                        else
                        {
                            contentBuilder.Append("Nem tud támadni majd.<br>");
                        }
                    }
                    if (up.canBuild != null)
                    {
                        if ((bool)up.canBuild)
                        {
                            contentBuilder.Append("Tud majd építeni<br>");
                        }
                        else
                        {
                            contentBuilder.Append("Nem tud majd épííteni<br>");
                        }
                    }
                    if (up.canHarvest != null)
                    {
                        if ((bool)up.canHarvest)
                        {
                            contentBuilder.Append("Tud majd gyűjteni.<br>");
                        }
                        else
                        {
                            contentBuilder.Append("Nem tud majd gyűjteni.<br>");
                        }
                    }

                    if (up.capacityBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} kapacitás<br>", up.capacityBonus));
                    }
                    if (up.cooldownBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} újratöltési idő<br>", up.cooldownBonus));
                    }
                    // The cost change is wrapped in a Warehouse and printed only when that
                    // Warehouse is not empty. A non-null but empty modification therefore adds
                    // nothing.
                    if (up.costModification != null)
                    {
                        Warehouse costModification = new Warehouse(up.costModification);
                        if (!costModification.empty())
                        {
                            contentBuilder.Append(String.Format("{0} átváltozás<br>", costModification));
                        }
                    }
                    if (up.damageBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} sebzés<br>", up.damageBonus));
                    }
                    if (up.damageTypeModification != null)
                    {
                        contentBuilder.Append(String.Format("Sebzéstípusváltozás: {0} típusra", up.damageTypeModification));
                    }
                    if (up.electricArmorBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} elekrtromos pajzs<br>", up.electricArmorBonus));
                    }
                    if (up.fusionArmorBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} fúziós pajzs<br>", up.fusionArmorBonus));
                    }
                    if (up.hpBonus!= Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} életerő<br>", up.hpBonus));
                    }
                    if (up.lifeTimeModification!=Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} élettartamváltozás<br>", up.lifeTimeModification));
                    }
                    if (up.lineOfSightBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} látótávolság<br>", up.lineOfSightBonus));
                    }
                    if (up.madeDepositPlace != null)
                    {
                        if ((bool)up.madeDepositPlace)
                        {
                            contentBuilder.Append("Lerakóhellyé teszi<br>");
                        }
                        else
                        {
                            contentBuilder.Append("Nem lesz többé lerakóhely<br>");
                        }
                    }
                    if (up.madeHarvestable != null)
                    {
                        if ((bool)up.madeHarvestable)
                        {
                            contentBuilder.Append("Begyűjthetővé teszi<br>");
                        }
                        else
                        {
                            contentBuilder.Append("Nem lesz többé begyűjthető.<br>");
                        }
                    }
                    if (up.madeInternallyBuilt!=null)
                    {
                        if ((bool)up.madeInternallyBuilt)
                        {
                            contentBuilder.Append("Belsőépítésűvé teszi.<br>");
                        }
                        else
                        {
                            contentBuilder.Append("Nem lesz többé belső építésű<br>");
                        }
                    }
                    if (up.madeSelfDestructive != null)
                    {
                        if ((bool)up.madeSelfDestructive)
                        {
                            contentBuilder.Append("Önmegsemmisítővé teszi.<br>");
                        }
                        else
                        {
                            contentBuilder.Append("Nem lesz többé önmegsemmisítő.<br>");
                        }
                    }
                    if (up.newName != null)
                    {
                        contentBuilder.Append(String.Format("Az egység új neve: {0} lesz", up.newName));
                    }
                    if (up.newSound != null)
                    {
                        contentBuilder.Append(String.Format("Az egység kiválasztási hangja megváltozik. <br>"));
                    }
                    // Each newly unlocked item becomes a link to its own type-named page,
                    // separated by single spaces. The list ends with a line break.
                    if (up.newStuff!=null)
                    {
                        contentBuilder.Append("Az egység a következő új dolgokat tudja majd létrehozni: <br>");
                        foreach (ITrainable trainable2 in up.newStuff)
                        {
                            contentBuilder.Append(String.Format("<a href=\"{0}.htm\">{1}</a>", trainable2.GetType(), trainable2.getName()));
                            contentBuilder.Append(" ");
                        }
                        contentBuilder.Append("<br>");
                    }
                    if (up.newTexture != null)
                    {
                        contentBuilder.Append("Az egység techtúrája meg fog változni.<br>");
                    }
                    if (up.normalArmorBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} normál pajzsbónusz<br>", up.normalArmorBonus));
                    }
                    if (up.opticalArmorBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} optikai pajzsbónusz<br>", up.opticalArmorBonus));
                    }
                    if (up.projectileSpeedBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} lövéssebesség bónusz<br>", up.projectileSpeedBonus));
                    }
                    if (up.rangeBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} lőtávbónusz<br>", up.rangeBonus));
                    }
                    // Built like the newStuff list: links separated by spaces, one for each item
                    // the unit can no longer make.
                    if (up.removedStuff != null)
                    {
                        contentBuilder.Append("Az egység a következő dologat ezentúl, nem tudja majd csinálni:<br> ");
                        foreach (ITrainable trainable2 in up.removedStuff)
                        {
                            contentBuilder.Append(String.Format("<a href=\"{0}.htm\">{1}</a>", trainable2.GetType(), trainable2.getName()));
                            contentBuilder.Append(" ");
                        }
                        contentBuilder.Append("<br>");
                    }

                    if (up.sizeBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} méretnövekedés<br>", up.sizeBonus));
                    }
                    // Unlike the cost change, this value is only null-checked and is printed
                    // through its own string form, without a Warehouse wrapper or an emptiness
                    // test.
                    if (up.startingContentModification != null)
                    {
                        contentBuilder.Append(String.Format("{0} kezdőtartalomváltozás<br>", up.startingContentModification));
                    }
                    if (up.trainingTimeBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} kiépzési idő<br>", up.trainingTimeBonus));
                    }
                    if (up.turnSpeedBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0} fordulási sebességbónusz<br>", up.turnSpeedBonus));
                    }
                    if (up.weaponReplace != null)
                    {
                        contentBuilder.Append(String.Format("Az új fegyvere {0} lesz. <br>", up.weaponReplace.getName()));
                    }
                    if (up.workRateBonus != Fixed.ZERO)
                    {
                        contentBuilder.Append(String.Format("{0:+#;-#;0}  munkavégzési sebesség<br>", up.workRateBonus));
                    }
                    contentBuilder.Append("</p>");
                }
            }
            // Added for every node, whether unit or research. If the prerequisite list is empty,
            // the heading is still written over an empty paragraph.
            contentBuilder.Append("<h2>Előfeltételek:</h2>");
            contentBuilder.Append("<p>");
            foreach (Research prerequisite in utn.prerequisitments)
            {
                contentBuilder.Append(String.Format("<a href=\"{0}.htm\">{1}</a><br>", prerequisite.GetType(), prerequisite.getName()));
            }
            contentBuilder.Append("</p>");
            
            contentBuilder.Append("<h2>Elavulttá teszi:</h2>");
            contentBuilder.Append("<p>");
            // Lists the researches in deprecatedBy, each as a link on its own line, under the
            // heading built just above.
            foreach (Research dep in utn.deprecatedBy)
            {
                contentBuilder.Append(String.Format("<a href=\"{0}.htm\">{1}</a><br>", dep.GetType(), dep.getName()));
            }
            contentBuilder.Append("</p>");
            
            String page = String.Format(Resources.techTreeHTMLPageTemplate, trainable.getName(), contentBuilder.ToString());
            // The file name is the full type name plus ".htm", matching every link produced in
            // this class. A second node with the same type would overwrite the first one's page.
            StreamWriter sw = new StreamWriter(String.Format("{0}.htm", trainable.GetType()));
            sw.Write(page);
            sw.Close();
        }

        /// <summary>
        /// Turns a flag into the page's Hungarian yes/no words: "igen" for true, "nem" for false.
        /// </summary>
        private string boolToYesNo(bool p)
        {
            if (p)
                return "igen";
            else
                return "nem";
        }
    }
}
