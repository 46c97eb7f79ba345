/*
 * Builds a TabbedPrelimsTest view on demand for the CourseDetails page. A private nested holder
 * keeps a reference to the page, an object array and 138 NameScope references. Its one method
 * turns that holder into a view: it copies every scope field into a local in declaration order,
 * creates the view, gives it a fresh NameScope and returns it as an object. The method writes
 * nothing back to the holder's fields, so one holder can be called any number of times and each
 * call yields an independent view.
 */
namespace LantaVia.Views.CorePages.CourseDetails
{
	public partial class CourseDetails : global::Microsoft.Maui.Controls.ContentPage
	{
		/// <summary>
		/// Private and sealed, so only code inside CourseDetails can create it and no type can
		/// derive from it. It declares no constructor, so the default one leaves every field null
		/// until the enclosing page assigns them through their internal access.
		/// </summary>
		private sealed class PrelimsTestTemplate
		{
			/// <summary>
			/// Holds values of any type in one array, so whatever reads an element has to cast it
			/// back to its real type. Like every field here it starts null until the holder's
			/// creator assigns it.
			/// </summary>
			internal global::System.Object[] parentValues;
			/// <summary>
			/// Typed as the enclosing page class, so code holding the template can reach the page
			/// instance it belongs to. Because this type is nested inside CourseDetails, code here
			/// can also reach that page's private members through this reference.
			/// </summary>
			internal global::LantaVia.Views.CorePages.CourseDetails.CourseDetails root;
			/// <summary>
			/// First of 138 scope references, _scope0 through _scope137. Any of them may be null,
			/// and LoadDataTemplate still succeeds then, because it only copies the references into
			/// locals and never calls a member on them.
			/// </summary>
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope0;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope1;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope2;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope3;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope4;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope5;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope6;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope7;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope8;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope9;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope10;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope11;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope12;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope13;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope14;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope15;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope16;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope17;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope18;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope19;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope20;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope21;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope22;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope23;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope24;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope25;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope26;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope27;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope28;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope29;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope30;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope31;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope32;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope33;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope34;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope35;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope36;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope37;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope38;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope39;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope40;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope41;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope42;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope43;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope44;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope45;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope46;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope47;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope48;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope49;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope50;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope51;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope52;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope53;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope54;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope55;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope56;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope57;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope58;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope59;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope60;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope61;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope62;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope63;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope64;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope65;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope66;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope67;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope68;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope69;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope70;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope71;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope72;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope73;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope74;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope75;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope76;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope77;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope78;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope79;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope80;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope81;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope82;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope83;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope84;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope85;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope86;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope87;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope88;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope89;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope90;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope91;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope92;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope93;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope94;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope95;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope96;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope97;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope98;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope99;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope100;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope101;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope102;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope103;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope104;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope105;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope106;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope107;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope108;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope109;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope110;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope111;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope112;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope113;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope114;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope115;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope116;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope117;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope118;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope119;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope120;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope121;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope122;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope123;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope124;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope125;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope126;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope127;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope128;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope129;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope130;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope131;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope132;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope133;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope134;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope135;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope136;
			internal global::Microsoft.Maui.Controls.Internals.NameScope _scope137;
			/// <summary>
			/// Produces one view for each call. Every call allocates both a new TabbedPrelimsTest
			/// and a new NameScope, so names registered in one returned view never collide with
			/// those in another. The return type is object, so a caller that needs the view's own
			/// members must cast the result to TabbedPrelimsTest.
			/// </summary>
			internal global::System.Object LoadDataTemplate()
			{
				// The locals take the fields strictly in order: the first seven read _scope0
				// through _scope6, so for example the Border local reads _scope5.
				var _arg0_ns = _scope0;
				var _mauiDataTemplate_ns = _scope1;
				var _App_ns = _scope2;
				var _SubjectTile_ns = _scope3;
				var _Button_ns = _scope4;
				var _Border_ns = _scope5;
				var _VerticalStackLayout_ns = _scope6;
				// Converter local 0 reads _scope7, one step below the pattern that the later
				// converter locals follow, because the Label local on the next line sits between
				// it and converter local 1.
				var ___MauiInlineConverter_0_ns = _scope7;
				// The Label local takes _scope8, the slot between converter local 0 and converter
				// local 1. This is what shifts every later converter local up by one field.
				var _Label_ns = _scope8;
				// From here to the end, converter local N reads _scope(N + 8). For example, local
				// 1 reads _scope9, local 50 reads _scope58, and local 129 reads _scope137.
				var ___MauiInlineConverter_1_ns = _scope9;
				var ___MauiInlineConverter_2_ns = _scope10;
				var ___MauiInlineConverter_3_ns = _scope11;
				var ___MauiInlineConverter_4_ns = _scope12;
				var ___MauiInlineConverter_5_ns = _scope13;
				var ___MauiInlineConverter_6_ns = _scope14;
				var ___MauiInlineConverter_7_ns = _scope15;
				var ___MauiInlineConverter_8_ns = _scope16;
				var ___MauiInlineConverter_9_ns = _scope17;
				var ___MauiInlineConverter_10_ns = _scope18;
				var ___MauiInlineConverter_11_ns = _scope19;
				var ___MauiInlineConverter_12_ns = _scope20;
				var ___MauiInlineConverter_13_ns = _scope21;
				var ___MauiInlineConverter_14_ns = _scope22;
				var ___MauiInlineConverter_15_ns = _scope23;
				var ___MauiInlineConverter_16_ns = _scope24;
				var ___MauiInlineConverter_17_ns = _scope25;
				var ___MauiInlineConverter_18_ns = _scope26;
				var ___MauiInlineConverter_19_ns = _scope27;
				var ___MauiInlineConverter_20_ns = _scope28;
				var ___MauiInlineConverter_21_ns = _scope29;
				var ___MauiInlineConverter_22_ns = _scope30;
				var ___MauiInlineConverter_23_ns = _scope31;
				var ___MauiInlineConverter_24_ns = _scope32;
				var ___MauiInlineConverter_25_ns = _scope33;
				var ___MauiInlineConverter_26_ns = _scope34;
				var ___MauiInlineConverter_27_ns = _scope35;
				var ___MauiInlineConverter_28_ns = _scope36;
				var ___MauiInlineConverter_29_ns = _scope37;
				var ___MauiInlineConverter_30_ns = _scope38;
				var ___MauiInlineConverter_31_ns = _scope39;
				var ___MauiInlineConverter_32_ns = _scope40;
				var ___MauiInlineConverter_33_ns = _scope41;
				var ___MauiInlineConverter_34_ns = _scope42;
				var ___MauiInlineConverter_35_ns = _scope43;
				var ___MauiInlineConverter_36_ns = _scope44;
				var ___MauiInlineConverter_37_ns = _scope45;
				var ___MauiInlineConverter_38_ns = _scope46;
				var ___MauiInlineConverter_39_ns = _scope47;
				var ___MauiInlineConverter_40_ns = _scope48;
				var ___MauiInlineConverter_41_ns = _scope49;
				var ___MauiInlineConverter_42_ns = _scope50;
				var ___MauiInlineConverter_43_ns = _scope51;
				var ___MauiInlineConverter_44_ns = _scope52;
				var ___MauiInlineConverter_45_ns = _scope53;
				var ___MauiInlineConverter_46_ns = _scope54;
				var ___MauiInlineConverter_47_ns = _scope55;
				var ___MauiInlineConverter_48_ns = _scope56;
				var ___MauiInlineConverter_49_ns = _scope57;
				var ___MauiInlineConverter_50_ns = _scope58;
				var ___MauiInlineConverter_51_ns = _scope59;
				var ___MauiInlineConverter_52_ns = _scope60;
				var ___MauiInlineConverter_53_ns = _scope61;
				var ___MauiInlineConverter_54_ns = _scope62;
				var ___MauiInlineConverter_55_ns = _scope63;
				var ___MauiInlineConverter_56_ns = _scope64;
				var ___MauiInlineConverter_57_ns = _scope65;
				var ___MauiInlineConverter_58_ns = _scope66;
				var ___MauiInlineConverter_59_ns = _scope67;
				var ___MauiInlineConverter_60_ns = _scope68;
				var ___MauiInlineConverter_61_ns = _scope69;
				var ___MauiInlineConverter_62_ns = _scope70;
				var ___MauiInlineConverter_63_ns = _scope71;
				var ___MauiInlineConverter_64_ns = _scope72;
				var ___MauiInlineConverter_65_ns = _scope73;
				var ___MauiInlineConverter_66_ns = _scope74;
				var ___MauiInlineConverter_67_ns = _scope75;
				var ___MauiInlineConverter_68_ns = _scope76;
				var ___MauiInlineConverter_69_ns = _scope77;
				var ___MauiInlineConverter_70_ns = _scope78;
				var ___MauiInlineConverter_71_ns = _scope79;
				var ___MauiInlineConverter_72_ns = _scope80;
				var ___MauiInlineConverter_73_ns = _scope81;
				var ___MauiInlineConverter_74_ns = _scope82;
				var ___MauiInlineConverter_75_ns = _scope83;
				var ___MauiInlineConverter_76_ns = _scope84;
				var ___MauiInlineConverter_77_ns = _scope85;
				var ___MauiInlineConverter_78_ns = _scope86;
				var ___MauiInlineConverter_79_ns = _scope87;
				var ___MauiInlineConverter_80_ns = _scope88;
				var ___MauiInlineConverter_81_ns = _scope89;
				var ___MauiInlineConverter_82_ns = _scope90;
				var ___MauiInlineConverter_83_ns = _scope91;
				var ___MauiInlineConverter_84_ns = _scope92;
				var ___MauiInlineConverter_85_ns = _scope93;
				var ___MauiInlineConverter_86_ns = _scope94;
				var ___MauiInlineConverter_87_ns = _scope95;
				var ___MauiInlineConverter_88_ns = _scope96;
				var ___MauiInlineConverter_89_ns = _scope97;
				var ___MauiInlineConverter_90_ns = _scope98;
				var ___MauiInlineConverter_91_ns = _scope99;
				var ___MauiInlineConverter_92_ns = _scope100;
				var ___MauiInlineConverter_93_ns = _scope101;
				var ___MauiInlineConverter_94_ns = _scope102;
				var ___MauiInlineConverter_95_ns = _scope103;
				var ___MauiInlineConverter_96_ns = _scope104;
				var ___MauiInlineConverter_97_ns = _scope105;
				var ___MauiInlineConverter_98_ns = _scope106;
				var ___MauiInlineConverter_99_ns = _scope107;
				var ___MauiInlineConverter_100_ns = _scope108;
				var ___MauiInlineConverter_101_ns = _scope109;
				var ___MauiInlineConverter_102_ns = _scope110;
				var ___MauiInlineConverter_103_ns = _scope111;
				var ___MauiInlineConverter_104_ns = _scope112;
				var ___MauiInlineConverter_105_ns = _scope113;
				var ___MauiInlineConverter_106_ns = _scope114;
				var ___MauiInlineConverter_107_ns = _scope115;
				var ___MauiInlineConverter_108_ns = _scope116;
				var ___MauiInlineConverter_109_ns = _scope117;
				var ___MauiInlineConverter_110_ns = _scope118;
				var ___MauiInlineConverter_111_ns = _scope119;
				var ___MauiInlineConverter_112_ns = _scope120;
				var ___MauiInlineConverter_113_ns = _scope121;
				var ___MauiInlineConverter_114_ns = _scope122;
				var ___MauiInlineConverter_115_ns = _scope123;
				var ___MauiInlineConverter_116_ns = _scope124;
				var ___MauiInlineConverter_117_ns = _scope125;
				var ___MauiInlineConverter_118_ns = _scope126;
				var ___MauiInlineConverter_119_ns = _scope127;
				var ___MauiInlineConverter_120_ns = _scope128;
				var ___MauiInlineConverter_121_ns = _scope129;
				var ___MauiInlineConverter_122_ns = _scope130;
				var ___MauiInlineConverter_123_ns = _scope131;
				var ___MauiInlineConverter_124_ns = _scope132;
				var ___MauiInlineConverter_125_ns = _scope133;
				var ___MauiInlineConverter_126_ns = _scope134;
				var ___MauiInlineConverter_127_ns = _scope135;
				var ___MauiInlineConverter_128_ns = _scope136;
				// This is the last copy. It reads _scope137, the highest-numbered field, so all
				// 138 scope fields are read exactly once, each in declaration order.
				var ___MauiInlineConverter_129_ns = _scope137;
				// A new instance is built on every call, so the template never hands back a view
				// it made earlier. Changes made to one returned view therefore cannot show up in
				// the next one.
				var view = new global::LantaVia.Views.CorePages.CourseDetails.TabbedDetails.TabbedPrelimsTest();
				// This scope is created empty and is not taken from any of the copied fields.
				// Names registered inside this view are kept apart from the page's scope and from
				// other views made by the same template.
				var nameScope = new global::Microsoft.Maui.Controls.Internals.NameScope();
				// The scope is attached before the return, so the view already owns its scope when
				// the caller receives it. Name lookups made through this view then resolve against
				// its own scope.
				global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(view, nameScope);
				// The view is returned as object, matching the method's signature. A delegate of
				// type Func<object> can therefore point at LoadDataTemplate without any wrapper.
				return view;
			}
		}
	}
}
