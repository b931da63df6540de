using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Brinolor
{
	/*
	 * This is a base implementation of INotifyPropertyChanged interface.
	 * Use this class as base for your view models.
	 */
	public class BaseViewModel : System.ComponentModel.INotifyPropertyChanged
	{
		/*
		 * PropertyChanged event 
		 * used to notify the data bindings that the value of property has changed.
		 */
		public event PropertyChangedEventHandler PropertyChanged;

		/*
		 * Method used by property setters
		 */
		protected bool Set<T>( Expression<Func<T>> propertyExpression, ref T field, T newValue )
		{
			// No event fires when the value is unchanged, so the return value tells the setter
			// whether anything changed.
			if( EqualityComparer<T>.Default.Equals( field, newValue ) )
			{
				return false;
			}

			field = newValue;
			RaisePropertyChanged<T>( propertyExpression );
			return true;
		}

		/*
		 * Uses the [CallerMemberName] attribute to set default property name to the name of calling property
		 * Apply by property setters
		 */
		protected bool Set<T>( ref T field, T newValue, [CallerMemberName] string propertyName = null )
		{
			if( EqualityComparer<T>.Default.Equals( field, newValue ) )
			{
				return false;
			}

			field = newValue;
			RaisePropertyChanged( propertyName );
			return true;
		}

		/*
		 * Use to raise the PropertyChanged event 
		 * Raises the event based on the passed expression
		 * Expression passed in the form of   { () => PropertyName }
		 */
		public virtual void RaisePropertyChanged<T>( Expression<Func<T>> propertyExpression )
		{
			// Skipping early avoids walking the expression when nobody listens, so a malformed
			// expression only throws while a handler is attached.
			if( PropertyChanged == null )
				return;

			string propertyName = GetPropertyName( propertyExpression );
			if( !string.IsNullOrEmpty( propertyName ) )
			{
				RaisePropertyChanged( propertyName );
			}
		}

		/*
		 * Use to raise the PropertyChanged event 
		 * Raises the event based on the passed property name 
		 * Property name passed in the form of a simple string like "PropertyName"
		 */
		public virtual void RaisePropertyChanged( [CallerMemberName] string propertyName = null )
		{
			// Copying to a local keeps the null check and the call on the same delegate if a
			// handler unsubscribes in between.
			var handler = PropertyChanged;
			if( handler != null )
			{
				handler( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		/*
		 * Gets the name of passed Expression
		 * Expression is in the form of   { () => PropertyName } 
		 */
		protected static string GetPropertyName<T>( Expression<Func<T>> propertyExpression )
		{
			if( propertyExpression == null )
			{
				throw new ArgumentNullException( "propertyExpression" );
			}

			// Only a direct member access such as () => Name passes. A conversion or method call
			// fails here, and so does a field, at the next check.
			var body = propertyExpression.Body as MemberExpression;
			if( body == null )
			{
				throw new ArgumentException( "Invalid argument", "propertyExpression" );
			}

			var property = body.Member as PropertyInfo;
			if( property == null )
			{
				throw new ArgumentException( "Argument is not a property", "propertyExpression" );
			}

			return property.Name;
		}

		/*
		 * Verifies that a property name exists in this ViewModel. 
		 * This method can be called before the property is used for data binding
		 */
		public bool VerifyPropertyName( string propertyName )
		{
			Type type = this.GetType( );

			//  Look for a declared property with the specified name.
			if( !String.IsNullOrEmpty( propertyName ) && type.GetTypeInfo( ).GetDeclaredProperty( propertyName ) == null )
			{
				return false;
			}

			return true;
		}
	}
}
