using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class MovieAnnotation : Annotation
	{
		private readonly Movie movie;
		private MovieActivation movieActivation;

		///
		/// <summary>
		/// [Read-only] Get the type of annotation
		/// </summary>
		///
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.Movie;
			}
		}

		///
		/// <summary>
		/// Gets or sets the x-coordinate of the upper-left corner of the rectangle.
		/// </summary>
		///
		public float Left
		{
			get
			{
				return base.Left;
			}
			set
			{
				base.Left = value;
			}
		}

		///
		/// <summary>
		/// Gets or sets the y-coordinate of the upper-left corner of the rectangle.
		/// </summary>
		///
		public float Top
		{
			get
			{
				return base.Top;
			}
			set
			{
				base.Top = value;
			}
		}

		///
		/// <summary>
		/// Gets or sets the width of the rectangle.
		/// </summary>
		///
		public float Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}

		///
		/// <summary>
		/// Gets or sets the height of the rectangle.
		/// </summary>
		///
		public float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}
		///
		/// <summary>
		/// [Read-only] Gets associated movie object
		/// </summary>
		///
		///
		public Movie Movie
		{
			get
			{
				return this.movie;
			}
		}

		///
		/// <summary>
		/// [Read-only] Gets movie activation object
		/// </summary>
		///
		public MovieActivation MovieActivation
		{
			get
			{
				if (this.movieActivation == null)
				{
					this.CreateActivation();
				}
				return this.movieActivation;
			}
		}

		///
		/// <summary>
		/// Get or set the movie title
		/// </summary>
		///
		public string Title
		{
			get
			{
				PdfString title = dictionary[StringLookup.agku("", 58210)] as PdfString;
				if (title == null)
				{
					return "";
				}
				return title.GetText();
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					dictionary.Remove(StringLookup.agku("", 58232));
				}
				else
				{
					dictionary.Set(StringLookup.agku("", 58232), new PdfString(value, false));
				}
			}
		}

		///
		/// <summary>
		/// Creates an appearance of movie annotation
		/// </summary>
		/// <param name="movie">Movie class that contains path of the movie file and additional properties</param>
		/// <param name="left">X-coordinate of the upper-left corner of the rectangle.</param>
		/// <param name="top">Y-coordinate of the upper-left corner of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		///
		public MovieAnnotation(Movie movie, float left, float top, float width, float height)
             : base(left, top, width, height, null)
		{
			if (movie == null)
			{
				throw new ArgumentNullException(StringLookup.agku("", 61945));
			}
			dictionary.Set(StringLookup.agku("", 60288), new PdfName2(StringLookup.agku("", 63028)));
			this.movie = movie;
			dictionary.Set(StringLookup.agku("", 63028), this.movie.GetDictionary());
		}

		///
		/// <summary>
		/// Creates an appearance of movie annotation
		/// </summary>
		/// <param name="movie">Movie class that contains path of the movie file and additional properties</param>
		/// <param name="boundingBox">Bounding rectangle for movie appearance</param>
		///
		public MovieAnnotation(Movie movie, RectangleF boundingBox)
             : this(movie, boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
		{
		}

		internal MovieAnnotation(PdfDictionary2 dictionary, IDocumentAccessor document)
                       : base(dictionary, document)
		{
		}

		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (linkedPage == null)
			{
				this.SetDocument(document);
				SetPage(page, true);
				return this;
			}
			PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
			IChainNode movieNode = dictionary[StringLookup.agku("", 59857)];
			if (movieNode != null)
			{
				copy.Set(StringLookup.agku("", 59857), movieNode.Clone());
			}
			PdfDictionary2 activation = dictionary[StringLookup.agku("", 58664)] as PdfDictionary2;
			if (activation != null)
			{
				copy.Set(StringLookup.agku("", 58664), ImageKeyFilter.FilterImageKeys(activation));
			}
			IChainNode entry = dictionary[StringLookup.agku("", 58999)];
			if (entry != null)
			{
				if (entry is PdfBoolean)
				{
					copy.Set(StringLookup.agku("", 58999), entry.Clone());
				}
				else if (entry is PdfDictionary2)
				{
					copy.Set(StringLookup.agku("", 58999), KeyFilter.FilterKeys(entry as PdfDictionary2));
				}
			}
			MovieAnnotation movieAnnotation = new MovieAnnotation(copy, document);
			movieAnnotation.SetPage(linkedPage, false);
			movieAnnotation.SetPage(page, true);
			return movieAnnotation;
		}

		internal override void SetDocument(IDocumentAccessor document)
		{
			pageTree = document;
		}

		internal override void RefreshAppearance()
		{
		}

		private void CreateActivation()
		{
			PdfDictionary2 activationDictionary = dictionary[StringLookup.agku("", 61171)] as PdfDictionary2;
			if (activationDictionary != null)
			{
				this.movieActivation = new MovieActivation(activationDictionary);
				return;
			}
			this.movieActivation = new MovieActivation();
			dictionary.Set(StringLookup.agku("", 61171), this.movieActivation.GetDictionary());
		}
	}
}
