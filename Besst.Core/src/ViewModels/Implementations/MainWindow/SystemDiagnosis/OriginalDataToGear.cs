/*
 * Translates a raw gear code into a gear label for a given gear mode. The constructor fills a list
 * of groups, one for each of modes 3, 4, 5 and 9, each holding code-to-label pairs. getGearNumber
 * picks the group whose Index equals the mode, then the item whose Name equals the code. The mode
 * is also stored in a field that the lookup lambdas read, so calls share that state.
 */
using System;
using System.Collections.Generic;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis;

public class OriginalDataToGear
{
    private List<Groups> gearFilter = new ();//档位数据集合
    /// <summary>
    /// Holds the mode from the latest getGearNumber call. The Find predicates read it, so each call
    /// sets it before searching.
    /// </summary>
    private float gearMode = 5.0f;
    public OriginalDataToGear()
    {
        ParamsInfoInit();
    }

    /// <summary>
    /// 根据档位信息获取档位实际档位值
    /// </summary>
    /// <param name="gearCode">原始档位码值</param>
    /// <param name="mode">档位模式</param>
    /// <returns>实际档位</returns>
    public string getGearNumber(float gearCode, float mode)
    {
        var result = string.Empty;
        try
        {
            // Comparisons with the int keys are exact: mode 4.0f selects group 4, while 4.5f goes
            // to the else branch. There is no null check on the group here, because ParamsInfoInit
            // always adds groups 3, 4, 5 and 9. Example: mode 4 with code 21 gives "3".
            if (mode == 3.0f || mode == 4.0f || mode == 5.0f || mode == 9.0f) //有固定的档位模式
            {
                gearMode = mode;
                // If the code is not in the group, Find returns null and reading Value throws a
                // NullReferenceException, which the catch rethrows.
                result = gearFilter.Find(gp => gp.Index == gearMode).Items.Find(itm => itm.Name == gearCode).Value;
            }
            else//没有固定的档位模式
            {
                gearMode = mode;
                // Only indices 3, 4, 5 and 9 are ever added, so any mode that reaches this branch
                // finds no group and the method returns an empty string.
                var groupData = gearFilter.Find(gp => gp.Index == gearMode);
                if (groupData == null) return result;
                result = groupData.Items.Find(itm => itm.Name == gearCode).Value;
            }
            return result;
        }
        catch (Exception e)
        {
            throw;
        }
    }
    /// <summary>
    /// 构建档位原始数据集合
    /// </summary>

    public void ParamsInfoInit()
    {
        // Clearing first keeps a repeated call from appending a second copy of every group.
        gearFilter.Clear();
        //-------档位3----------------------------------------
        Groups gear3 = new Groups();
        // Codes do not follow label order: in mode 3, code 12 is gear "1" and code 2 is gear "2".
        // Every group maps code 0 to "0" and code 6 to "walk".
        gear3.Index = 3;
        Item itemg3 = new Item();
        itemg3.Name = 0;
        itemg3.Value = "0";
        gear3.Items.Add(itemg3);

        // A new Item is needed each time because the list stores references. Reusing one instance
        // would make every entry the same object.
        itemg3 = new Item();
        itemg3.Name = 12;
        itemg3.Value = "1";
        gear3.Items.Add(itemg3);

        itemg3 = new Item();
        itemg3.Name = 2;
        itemg3.Value = "2";
        gear3.Items.Add(itemg3);

        itemg3 = new Item();
        itemg3.Name = 3;
        itemg3.Value = "3";
        gear3.Items.Add(itemg3);

        itemg3 = new Item();
        itemg3.Name = 6;
        itemg3.Value = "walk";
        gear3.Items.Add(itemg3);

        gearFilter.Add(gear3);
        //-------------------------------------------
        //-------档位4----------------------------------------
        Groups gear4 = new Groups();
        gear4.Index = 4;

        Item itemg4 = new Item();
        itemg4.Name = 0;
        itemg4.Value = "0";
        gear4.Items.Add(itemg4);

        itemg4 = new Item();
        itemg4.Name = 1;
        itemg4.Value = "1";
        gear4.Items.Add(itemg4);

        itemg4 = new Item();
        itemg4.Name = 12;
        itemg4.Value = "2";
        gear4.Items.Add(itemg4);

        itemg4 = new Item();
        itemg4.Name = 21;
        itemg4.Value = "3";
        gear4.Items.Add(itemg4);

        itemg4 = new Item();
        itemg4.Name = 3;
        itemg4.Value = "4";
        gear4.Items.Add(itemg4);

        itemg4 = new Item();
        itemg4.Name = 6;
        itemg4.Value = "walk";
        gear4.Items.Add(itemg4);

        gearFilter.Add(gear4);

        //-------------------------------------------
        //-------档位5----------------------------------------
        Groups gear5 = new Groups();
        gear5.Index = 5;

        Item itemg5 = new Item();
        itemg5.Name = 0;
        itemg5.Value = "0";
        gear5.Items.Add(itemg5);

        itemg5 = new Item();
        itemg5.Name = 11;
        itemg5.Value = "1";
        gear5.Items.Add(itemg5);

        itemg5 = new Item();
        itemg5.Name = 13;
        itemg5.Value = "2";
        gear5.Items.Add(itemg5);

        itemg5 = new Item();
        itemg5.Name = 21;
        itemg5.Value = "3";
        gear5.Items.Add(itemg5);

        itemg5 = new Item();
        itemg5.Name = 23;
        itemg5.Value = "4";
        gear5.Items.Add(itemg5);

        itemg5 = new Item();
        itemg5.Name = 3;
        itemg5.Value = "5";
        gear5.Items.Add(itemg5);

        itemg5 = new Item();
        itemg5.Name = 6;
        itemg5.Value = "walk";
        gear5.Items.Add(itemg5);

        gearFilter.Add(gear5);

        //-------------------------------------------
        //-------档位9----------------------------------------
        Groups gear9 = new Groups();
        // Mode 9 reuses the two-digit codes of modes 4 and 5 with different labels. For example,
        // code 21 is "3" in modes 4 and 5 but "6" here.
        gear9.Index = 9;

        Item itemg9 = new Item();
        itemg9.Name = 0;
        itemg9.Value = "0";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 1;
        itemg9.Value = "1";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 11;
        itemg9.Value = "2";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 12;
        itemg9.Value = "3";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 13;
        itemg9.Value = "4";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 2;
        itemg9.Value = "5";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 21;
        itemg9.Value = "6";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 22;
        itemg9.Value = "7";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 23;
        itemg9.Value = "8";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 3;
        itemg9.Value = "9";
        gear9.Items.Add(itemg9);

        itemg9 = new Item();
        itemg9.Name = 6;
        itemg9.Value = "walk";
        gear9.Items.Add(itemg9);

        gearFilter.Add(gear9);

    }
}

/// <summary>
/// One code-to-label pair: Name is the raw code matched against gearCode, and Value is the text
/// returned.
/// </summary>
internal class Item
{
    public int Name { get; set; }
    public string Value { get; set; }
}

/// <summary>
/// Holds the pairs for one mode, with Index matched against the requested mode. Items has no
/// setter, so entries are added through Add.
/// </summary>
internal class Groups
{
    public int Index { get; set; }
    public List<Item> Items { get; } = new();
}
