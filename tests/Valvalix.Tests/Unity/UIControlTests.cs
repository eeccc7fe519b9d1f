/*
 * Exercises the UI components one by one: formatters and fields that turn numbers and text into
 * values with units, and selectors, sliders and toggles that raise events. It also covers text
 * effects that rewrite glyph meshes, box-model modifiers that reshape an element's mesh, and
 * selectables that run extra transitions. Most tests set private fields through Inspector, attach
 * listeners, and drive the component through public calls or pointer events. They then read the
 * events collected in lists, or the mesh on the canvas renderer after a frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Valvalix.Models.Physical;
using Valvalix.Unity;
using Valvalix.Unity.UI;
using Valvalix.Unity.UI.BoxModel;
using Valvalix.Unity.UI.BoxModel.Modifiers;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class UIControlTests : SceneTest
    {
        [Fact]
        public void FormatterSendsTheFormattedValueOrTheNullText()
        {
            var formatter = new GameObject("Formatter").AddComponent<FloatUIFormatter>();
            // The format string applies to non-null values only; a null goes out as the separate
            // null text.
            Inspector.Set(formatter, "m_Format", "{0:0.00} mm");
            var (texts, nominal, nulls) = (new List<string>(), new List<bool>(), 0);
            formatter.onFormat.AddListener(texts.Add);
            formatter.onFormatNominal.AddListener(nominal.Add);
            formatter.onNull.AddListener(() => nulls++);

            formatter.Format((double?)2.5);
            // A null still goes through onFormat, as "-", while onFormatNominal gets false and
            // onNull fires once.
            formatter.Format((double?)null);

            Assert.Equal(new[] { "2.50 mm", "-" }, texts);
            Assert.Equal(new[] { true, false }, nominal);
            Assert.Equal(1, nulls);
        }

        [Fact]
        public void LengthFieldParsesAFractionWithItsUnit()
        {
            var field = new GameObject("Length").AddComponent<LengthField>();
            var seen = new List<(double, LengthUnit)>();
            field.onSetProperties.AddListener((units, unit) => seen.Add((units, unit)));

            // Both the fraction 3/4 and the unit abbreviation are parsed, giving 0.75 inches.
            field.Parse("3/4 in");
            Assert.Equal((0.75, LengthUnit.Inches), (field.units, field.unit));
            // Scene units are meters: 0.75 × 0.0254 = 0.01905.
            Assert.Equal(0.01905f, field.sceneUnits, 5);

            // Changing the unit keeps the number 0.75 and raises onSetProperties again with the
            // new unit.
            field.SetUnit(LengthUnit.Millimeters);
            Assert.Equal(new[] { (0.75, LengthUnit.Inches), (0.75, LengthUnit.Millimeters) }, seen);
        }

        [Fact]
        public void UnitSelectorListsAbbreviationsAndSelectsOnceAfterValidation()
        {
            var selectorObject = new GameObject("Units");
            var dropdown = selectorObject.AddComponent<Dropdown>();
            var selector = selectorObject.AddComponent<LengthUnitSelector>();
            // OnValidate is sent by hand so the dropdown options are filled before the assertions
            // read them.
            Messages.Send(selector, "OnValidate");
            var selected = new List<LengthUnit>();
            selector.onSelectUnit.AddListener(selected.Add);

            // Selecting inches raises onSelectUnit exactly once.
            selector.Select(LengthUnit.Inches);

            Assert.Equal(new[] { "µm", "mm", "cm", "in", "ft" }, dropdown.options.Select(o => o.text));
            Assert.Equal(new[] { LengthUnit.Inches }, selected);
        }

        [Fact]
        public void ScaledSliderScalesAndRoundsHalvesToEven()
        {
            var sliderObject = new GameObject("Scaled");
            var slider = new GameObject("Slider").AddComponent<Slider>();
            // The Slider sits on a child of the object that carries the ScaledSlider.
            slider.transform.SetParent(sliderObject.transform, false);
            slider.maxValue = 10;
            var scaled = sliderObject.AddComponent<ScaledSlider>();
            Inspector.Set(scaled, "m_Scale", 0.5f);
            var (values, rounded) = (new List<float>(), new List<int>());
            scaled.onScaledValueChanged.AddListener(values.Add);
            scaled.onScaledValueChangedInt.AddListener(rounded.Add);

            slider.value = 5;
            slider.value = 7;

            // Each slider value is multiplied by the 0.5 scale: 5 gives 2.5 and 7 gives 3.5.
            Assert.Equal(new[] { 2.5f, 3.5f }, values);
            // Halves round to even, so 2.5 becomes 2 and 3.5 becomes 4.
            Assert.Equal(new[] { 2, 4 }, rounded);
            Assert.Equal(3.5f, scaled.scaledValue);
        }

        [Fact]
        public void ExtendedToggleSwapsItsVisualsAndRaisesOnTrueAndOnFalse()
        {
            var toggleObject = new GameObject("Toggle");
            var check = new GameObject("Check").AddComponent<Image>();
            var group = toggleObject.AddComponent<CanvasGroup>();
            var toggle = toggleObject.AddComponent<ExtendedToggle>();
            // One graphic switches between green and red, and one canvas group fades between alpha
            // 1 and 0.5, with its interactable flag following the state.
            Inspector.Set(toggle, "m_ColorToggleList", new List<ExtendedToggle.ColorToggle> { new ExtendedToggle.ColorToggle { graphic = check, onColor = Color.green, offColor = Color.red, enabled = true } });
            Inspector.Set(toggle, "m_CanvasGroupFadeList", new List<ExtendedToggle.CanvasGroupFade> { new ExtendedToggle.CanvasGroupFade { group = group, onAlpha = 1, offAlpha = 0.5f, toggleInteractible = true, enabled = true } });
            var raised = new List<bool>();
            ((UnityEngine.Events.UnityEvent)Inspector.Get(toggle, "m_OnTrue")).AddListener(() => raised.Add(true));
            ((UnityEngine.Events.UnityEvent)Inspector.Get(toggle, "m_OnFalse")).AddListener(() => raised.Add(false));
            Frames();

            toggle.isOn = true;
            Assert.Equal((Color.green, 1f, true), (check.color, group.alpha, group.interactable));
            toggle.isOn = false;
            Assert.Equal((Color.red, 0.5f, false), (check.color, group.alpha, group.interactable));
            // Each change of isOn raises one of the two events, in order.
            Assert.Equal(new[] { true, false }, raised);
        }

        [Fact]
        public void LetterSpacingMovesEachFollowingCharacterFurtherAndMonoSpacingCentresEachInACell()
        {
            var canvas = CreateRect("Canvas", null, 400, 100);
            canvas.gameObject.AddComponent<Canvas>();
            Text Label(string name)
            {
                var text = CreateRect(name, canvas, 400, 100).gameObject.AddComponent<Text>();
                text.fontSize = 20;
                text.text = "abc";
                return text;
            }
            var plain = Label("Plain");
            var spaced = Label("Spaced");
            // The spacing of 50 is a percentage of the font size 20, so 10 units.
            spaced.gameObject.AddComponent<LetterSpacing>().spacing = 50;
            Frames();

            var (before, after) = (plain.canvasRenderer.GetMesh().vertices, spaced.canvasRenderer.GetMesh().vertices);
            // Each character's quad, as four vertices before and two triangles after the effect.
            float Left(Vector3[] vertices, int perCharacter, int character) => vertices.Skip(character * perCharacter).Take(perCharacter).Min(v => v.x);
            // Three characters at six vertices each once the effect has run.
            Assert.Equal(18, after.Length);
            // 50 per cent of the font size: 10 units more for each character after the first.
            for (int c = 0; c < 3; c++) Assert.Equal(Left(before, 4, c) + c * 10, Left(after, 6, c), 3);

            // Mono spacing at 100 per cent: every character centred in a cell of the font size,
            // from the left edge.
            var mono = Label("Mono");
            // Spacing of 100 makes each cell as wide as the font size, 20.
            mono.gameObject.AddComponent<MonoSpacing>().Spacing = 100;
            Frames();
            var cells = mono.canvasRenderer.GetMesh().vertices;
            // The text rect's left edge is at -200, so the cell centres fall at -190, -170 and
            // -150.
            for (int c = 0; c < 3; c++) Assert.Equal(-190f + c * 20, cells.Skip(c * 6).Take(6).Average(v => v.x), 3);
        }

        [Fact]
        public void UnitGridSetsItsCellSizeInMetersAndItsSubGridsFractions()
        {
            UnitGrid Grid(string name)
            {
                var gridObject = new GameObject(name);
                gridObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
                return gridObject.AddComponent<UnitGrid>();
            }
            var grid = Grid("Grid");
            var fine = Grid("Fine");
            // The fine grid is set as a sub-grid with a denominator of 5, so its cells are a fifth
            // the size of the main grid's.
            Inspector.Set(grid, "m_SubGrids", new List<UnitGrid.SubGrid> { new UnitGrid.SubGrid { grid = fine, denominator = 5 } });
            // 5 cm is stored in meters as 0.05, and the fine grid gets 0.05 / 5 = 0.01.
            grid.SetProperties(5f, LengthUnit.Centimeters);
            Frames();

            Assert.Equal(0.05f, grid.GetComponent<MeshRenderer>().sharedMaterial.GetFloat("Grid_Size"), 6);
            Assert.Equal(0.01f, fine.GetComponent<MeshRenderer>().sharedMaterial.GetFloat("Grid_Size"), 6);
        }

        [Fact]
        public void ModifierAddedToAnElementChangesItsMesh()
        {
            var canvas = CreateRect("Canvas", null, 400, 100);
            canvas.gameObject.AddComponent<Canvas>();
            var plain = CreateRect("Plain", canvas, 100, 100).gameObject.AddComponent<Valvalix.Unity.UI.BoxModel.Element>();
            var rounded = CreateRect("Rounded", canvas, 100, 100).gameObject.AddComponent<Valvalix.Unity.UI.BoxModel.Element>();
            // The modifier is added after the Element, and GetModifier still finds it when the
            // mesh is built.
            var corners = rounded.gameObject.AddComponent<Valvalix.Unity.UI.BoxModel.Modifiers.RoundedCorners>();
            corners.lowerLeftRadius = 20;
            Frames();

            Assert.Same(corners, rounded.GetModifier<Valvalix.Unity.UI.BoxModel.Modifiers.RoundedCorners>());
            // The rounded corner cuts the square's lower left vertex off.
            Assert.Contains(plain.canvasRenderer.GetMesh().vertices, v => v == new Vector3(-50, -50));
            // The lower-left corner of a 100 by 100 rect centred on its pivot is (-50, -50), and
            // only the plain element keeps it.
            Assert.DoesNotContain(rounded.canvasRenderer.GetMesh().vertices, v => v == new Vector3(-50, -50));
        }

        [Fact]
        public void CornerBorderFeatherAndImageModifiersShapeTheElementsMesh()
        {
            var canvas = CreateRect("Canvas", null, 400, 100);
            canvas.gameObject.AddComponent<Canvas>();
            Element Create(string name) => CreateRect(name, canvas, 100, 100).gameObject.AddComponent<Element>();
            var cut = Create("Cut");
            var chamfer = cut.gameObject.AddComponent<CutCorners>();
            // Every corner is zeroed first, so only the lower left gets a radius of 20.
            chamfer.SetRadiusAll(0);
            chamfer.lowerLeftRadius = 20;
            var flared = Create("Flared");
            var rounded = flared.gameObject.AddComponent<RoundedCorners>();
            rounded.SetRadiusAll(0);
            rounded.lowerLeftRadius = 20;
            // The lower-left corner is made concave along x.
            flared.gameObject.AddComponent<ConcaveCorners>().lowerLeftAxis = Concavity.X;
            var framed = Create("Framed");
            framed.gameObject.AddComponent<Border>().thickness = 5;
            var soft = Create("Soft");
            soft.gameObject.AddComponent<Feathering>().amount = 4;
            var picture = Create("Picture");
            picture.texture = new Texture2D(100, 100);
            picture.gameObject.AddComponent<ImagePadding>().padding = new RectOffset(10, 10, 10, 10);
            picture.gameObject.AddComponent<ImageZoom>().factor = 2;
            Frames();

            (float, float) Rounded(Vector3 v) => (System.MathF.Round(v.x), System.MathF.Round(v.y));
            // The chamfer replaces the corner with a straight cut 20 along each edge, from (-50,
            // -30) to (-30, -50).
            Assert.Equal(new[] { (-50f, -30f), (-30f, -50f) }, cut.canvasRenderer.GetMesh().vertices[..2].Select(Rounded));
            // Concave along x, the corner curves out past the left edge to meet the bottom.
            var flare = flared.canvasRenderer.GetMesh().vertices;
            // The curve starts 20 up the left edge and ends 20 left of the corner, on the bottom
            // line.
            Assert.Equal(((-50f, -30f), (-70f, -50f)), (Rounded(flare[0]), Rounded(flare[9])));
            // A hollow frame from five outside the rect to its edge.
            Assert.Equal(new[] { new Vector3(-55, -55), new Vector3(-50, -50) }, framed.canvasRenderer.GetMesh().vertices[..2]);
            // Feathered: a transparent fringe four out from each edge.
            var fringe = soft.canvasRenderer.GetMesh();
            // The mesh has twelve vertices. Vertex 8 starts the fringe with zero alpha, and the
            // fringe's top is at 50 + 4 = 54.
            Assert.Equal((12, 0f, 54f), (fringe.vertices.Length, fringe.colors[8].a, fringe.vertices.Skip(8).Max(v => v.y)));
            // Ten pixels of padding leave 0.1 to 0.9 of the texture; zooming twice halves that.
            var uv = picture.canvasRenderer.GetMesh().uv;
            Assert.Equal(0.3f, uv[0].x, 5);
            // A zoom of 2 halves the 0.8 span around the centre 0.5, giving 0.3 to 0.7.
            Assert.Equal(0.7f, uv[4].x, 5);
        }

        [Fact]
        public void BoxTakesTheSpritesOfASpriteSet()
        {
            var images = new BoxData<Image>(new GameObject("Fill").AddComponent<Image>(), new GameObject("Stroke").AddComponent<Image>(), new GameObject("Shadow").AddComponent<Image>());
            var box = new GameObject("Box").AddComponent<Box>();
            Inspector.Set(box, "m_Images", images);
            var set = ScriptableObject.CreateInstance<BoxSprites>();
            var sprites = new BoxData<Sprite>(new Sprite(), new Sprite(), new Sprite());
            Inspector.Set(set, "m_Sprites", sprites);

            // SetSprites copies the fill, stroke and shadow sprites onto the matching Images.
            box.SetSprites(set.sprites);

            Assert.Equal(new[] { sprites.fill, sprites.stroke, sprites.shadow }, new[] { images.fill.sprite, images.stroke.sprite, images.shadow.sprite });
        }

        [Fact]
        public void ExtendedSelectablesRunTheirAdditionalTransitionsOnEachState()
        {
            // Every extended selectable type goes through the same checks.
            foreach (var type in new[] { typeof(ExtendedButton), typeof(ExtendedToggle), typeof(ExtendedSlider), typeof(ExtendedDropdown), typeof(ExtendedInputField), typeof(ExtendedScrollbar) })
            {
                var selectableObject = new GameObject(type.Name);
                var tint = new GameObject("Tint").AddComponent<Image>();
                var swap = new GameObject("Swap").AddComponent<Image>();
                var pressedSprite = new Sprite();
                var selectable = (Selectable)selectableObject.AddComponent(type);
                var custom = ColorBlock.defaultColorBlock;
                custom.highlightedColor = Color.yellow;
                // The colour tint uses its own block with a yellow highlight, and the sprite swap
                // takes its sprites from the selectable's spriteState.
                object transitions = new TransitionSet();
                Inspector.Set(transitions, "m_Items", new[]
                {
                    new TransitionSetItem { transition = Selectable.Transition.ColorTint, targetGraphic = tint, hasCustomColors = true, colors = custom },
                    new TransitionSetItem { transition = Selectable.Transition.SpriteSwap, targetGraphic = swap },
                });
                selectable.spriteState = new SpriteState { pressedSprite = pressedSprite };
                Inspector.Set(selectable, "m_AdditionalTransitions", transitions);

                var pointer = new PointerEventData();
                selectable.OnPointerEnter(pointer);
                // Pointer enter moves to the highlighted state, tinting with the custom yellow.
                Assert.Equal(Color.yellow, tint.canvasRenderer.GetColor());
                selectable.OnPointerDown(pointer);
                // Pointer down moves to the pressed state, which shows the pressed sprite through
                // overrideSprite.
                Assert.Equal(pressedSprite, swap.overrideSprite);
                selectableObject.SetActive(false);
                // Deactivating the object returns the tint to white and clears the override
                // sprite.
                Assert.Equal((Color.white, null), (tint.canvasRenderer.GetColor(), swap.overrideSprite));
            }
        }

        [Fact]
        public void ExtendedTextSwitchesBoldAndKeepsItalic()
        {
            var text = new GameObject("Text").AddComponent<ExtendedText>();
            text.fontStyle = FontStyle.Italic;
            text.isBold = true;
            // Setting isBold adds bold to the italic style instead of replacing it.
            Assert.Equal(FontStyle.BoldAndItalic, text.fontStyle);
            text.isBold = false;
            // Clearing isBold removes only the bold and keeps the italic.
            Assert.Equal((FontStyle.Italic, false), (text.fontStyle, text.isBold));
        }
    }
}
