/*
 * Builds the tutorial table from a loaded tutorial_table: it registers each row under its tutorial
 * code and also indexes the row by its order value. getTutorialTemplates then returns the
 * templates of one order that belong to one category. A null template array gives an empty table.
 */
using UnityEngine;
using Rs2;
using System.Collections.Generic;

namespace Rs2
{
	[Beebyte.Obfuscator.Skip]
	public class TutorialTable : DataTableByDataCode<TutorialTable, TutorialTemplate>
	{
		MultiSortedDictionary<int, TutorialTemplate>	orderTutorials;

		public TutorialTable(Schemas.tutorial_table table)
			: base(table.tutorial_template?.Length ?? 0)
		{
			// Created before the null check so that lookups always have a dictionary to query.
			orderTutorials = new MultiSortedDictionary<int, TutorialTemplate>(Comparer<int>.Default);

			if (table.tutorial_template == null)
				return;

			foreach (var entry in table.tutorial_template)
			{
				var template = new TutorialTemplate(entry);
				add(entry.tutorial_code, template);
				orderTutorials.Add(template.order, template);
			}
		}

		public List<TutorialTemplate> getTutorialTemplates(int order, int category)
		{
			List<TutorialTemplate>	result = new List<TutorialTemplate>();

			List<TutorialTemplate>	items = orderTutorials[order];

			for (int i = 0; i < items.Count; i++)
			{
				TutorialTemplate item = items[i];

				if (item.category != category) continue;
				if (item.order != order) continue;

				result.Add(items[i]);
			}

			return result;
		}
	}

}
