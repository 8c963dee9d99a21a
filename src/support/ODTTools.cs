/*
 * Static helpers append headings and paragraphs to an AODL TextDocument: each call builds one
 * element, fills it with text runs and adds it to the document content, so output follows call
 * order. Bold and italic runs get style names built from one static counter shared across all
 * documents.
 */
namespace bridenex.support
{
   using AODL.Document.Content.Text;
   using AODL.Document.TextDocuments;
   using System;

   public class ODTTools
   {
      /// <summary>
      /// Next number for a run style name; post-incremented, so the first styled run is "T1" and
      /// the next "T2".
      /// </summary>
      public static int unique = 1;
      public static void addODFHeader( TextDocument document, int level, string title )
      {
         // Only levels 1 to 5 map to a heading style, so other values throw before anything is
         // added and hd never stays null below.
         if( level < 1 || level > 5 )
            throw new Exception( "Invalid level. Level can be 1-5" );
         Header hd = null;
         if( level == 1 )
            hd = new Header( document, Headings.Heading_20_1 );
         if( level == 2 )
            hd = new Header( document, Headings.Heading_20_2 );
         if( level == 3 )
            hd = new Header( document, Headings.Heading_20_3 );
         if( level == 4 )
            hd = new Header( document, Headings.Heading_20_4 );
         if( level == 5 )
            hd = new Header( document, Headings.Heading_20_5 );
         // Outline level is the level as text; level 3 gives "3".
         hd.OutLineLevel = "" + level;
         hd.TextContent.Add( new SimpleText( document, title ) );
         document.Content.Add( hd );
      } // addODFHeader
      public static void addODFParagraph( TextDocument document, string text )
      {
         Paragraph p = ParagraphBuilder.CreateStandardTextParagraph( document );
         p.TextContent.Add( new SimpleText( document, text ) );
         document.Content.Add( p );
      } // addODFParagraph
      public static void addODFParagraphBold( TextDocument document, string text )
      {
         Paragraph p = ParagraphBuilder.CreateStandardTextParagraph( document );
         // With unique at 4, this run gets the style name "T4" and unique becomes 5.
         FormatedText ft = new FormatedText( document, "T" + unique++, text );
      ft.TextStyle.TextProperties.Bold = "bold";
      p.TextContent.Add( ft );
      document.Content.Add( p );
   } // addODFParagraphBold

   public static void addODFParagraphBoldPrefix( TextDocument document, string prefix, string text )
   {
   Paragraph p = ParagraphBuilder.CreateStandardTextParagraph( document );
      // The bold prefix run is added before the plain text run, so both share one paragraph and
      // only the prefix is bold.
      FormatedText ft = new FormatedText( document, "T" + unique++, prefix );
      ft.TextStyle.TextProperties.Bold = "bold";
      p.TextContent.Add( ft );
      p.TextContent.Add( new SimpleText( document, text ) );
      document.Content.Add( p );
   } // addODFParagraphBoldPrefix

   public static void addODFParagraphItalicPrefix( TextDocument document, string prefix, string text )
   {
   Paragraph p = ParagraphBuilder.CreateStandardTextParagraph( document );
      // Same layout as the bold-prefix helper, but the prefix style is set to italic.
      FormatedText ft = new FormatedText( document, "T" + unique++, prefix );
      ft.TextStyle.TextProperties.Italic = "italic";
      p.TextContent.Add( ft );
      p.TextContent.Add( new SimpleText( document, text ) );
      document.Content.Add( p );
   } // addODFParagraphItalicPrefix
} // ODTTools
} // bridenex.support
