using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor
{
	/*
	 * XAML markup extension giving the translated text: {t:Lang TextId=X}, {t:Lang X} or <t:Lang TextId="X"/>.
	 */
	[ContentProperty( "TextId" )]
	public class Lang : IMarkupExtension<string>
	{
		public string TextId { get; set; }

		public string ProvideValue( IServiceProvider serviceProvider )
		{
			return Translation.GetString( TextId );
		}

		object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
		{
			return ProvideValue( serviceProvider );
		}
	}
}
