/*
 * Reads credits from CSV text: the first line holds discipline titles in every second column, and
 * each later line adds names under the titles of the columns they share.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CreditsData
{
    public List<CreditsDisciplineData> Disciplines = new List<CreditsDisciplineData>();
}

[Serializable]
public class CreditsDisciplineData
{
    public string DisciplineTitle;
    public List<string> Names = new List<string>();

    public CreditsDisciplineData() { }

    public CreditsDisciplineData(string title)
    {
        DisciplineTitle = title;
    }
}

public static class CreditsCsvParser
{
    public static CreditsData Parse(string csvText)
    {
        CreditsData data = new CreditsData();

        // Null, empty or whitespace-only text gives an empty CreditsData rather than an error.
        if (string.IsNullOrWhiteSpace(csvText))
            return data;

        // Splitting on both \r and \n with empty entries removed drops blank lines and copes with
        // either line ending.
        string[] lines = csvText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        if (lines.Length == 0)
            return data;

        string[] headerValues = lines[0].Split(',');

        // Map column indices -> discipline object
        Dictionary<int, CreditsDisciplineData> columnMap = new Dictionary<int, CreditsDisciplineData>();

        // Only even columns are titles. Odd columns and blank titles are skipped, and columnMap
        // records which column feeds which discipline.
        for (int i = 0; i < headerValues.Length; i += 2)
        {
            string title = headerValues[i].Trim();
            if (string.IsNullOrEmpty(title))
                continue;

            CreditsDisciplineData disciplineData = new CreditsDisciplineData(title);
            data.Disciplines.Add(disciplineData);
            columnMap[i] = disciplineData;
        }

        // Process remaining rows
        for (int row = 1; row < lines.Length; row++)
        {
            string[] rowValues = lines[row].Split(',');

            // Example: the header "Art,,Code" with rows "Ann,,Bob" and "Cal" gives Art with Ann
            // and Cal, and Code with Bob. Empty cells add nothing.
            for (int col = 0; col < rowValues.Length; col += 2)
            {
                if (!columnMap.TryGetValue(col, out CreditsDisciplineData discipline))
                    continue;

                string cellValue = rowValues[col].Trim();
                if (!string.IsNullOrEmpty(cellValue))
                {
                    discipline.Names.Add(cellValue);
                }
            }
        }

        return data;
    }
}
