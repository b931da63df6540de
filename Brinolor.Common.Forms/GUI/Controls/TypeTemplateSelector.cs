using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Brinolor.Common.GUI.Controls
{
	/*
	 * Picks the view for an item by the item's type. TypesTemplates holds one view of each kind;
	 * every use gets its own new view of that view's type.
	 */
	public class TypeTemplateSelector : DataTemplateSelector
	{
		private readonly Dictionary<Type, DataTemplate> mTemplates = new Dictionary<Type, DataTemplate>( );

		public Dictionary<Type, ContentView> TypesTemplates { get; set; }
		public DataTemplate NotFoundTemplate { get; set; }

		public TypeTemplateSelector()
		{
		}

		protected override DataTemplate OnSelectTemplate( object item, BindableObject container )
		{
			ContentView view;
			if( item == null || TypesTemplates == null || !TypesTemplates.TryGetValue( item.GetType( ), out view ) )
				return NotFoundTemplate;

			// One template per view type, so list adapters see a stable set of templates.
			DataTemplate template;
			if( !mTemplates.TryGetValue( view.GetType( ), out template ) )
				mTemplates[ view.GetType( ) ] = template = new DataTemplate( view.GetType( ) );
			return template;
		}
	}
}
