/*
 * Builds and evaluates the comparison and leaf nodes of an XPath expression tree. The CreateNode
 * methods split a query string top-down. The equality parser cuts at top-level '=' and '!=' and
 * hands each piece to the relational parser. That parser cuts at '<', '>', '<=' and '>=' and hands
 * each piece to the additive parser, while the literal and variable parsers either accept the
 * whole string or return null. Comparison nodes keep operands and operator codes interleaved in
 * m_listChilds, and their GetResBoolean methods compare adjacent operands, freeing intermediate
 * values as they go. Variable references look up values by name on the owning TElXPath and return
 * fresh copies.
 */
namespace SBXMLPath {
    /// <summary>
    /// Node for a chain of '=' and '!=' comparisons. m_listChilds holds operand nodes at even
    /// indices and a boxed short operator code at odd indices (1 for '=', 2 for '!='), so [a, 2, b]
    /// stands for a != b.
    /// </summary>
    public class TElEqualityExprNode : TElXPathNode
    {
        public TElEqualityExprNode( TElXPath XPath ) : base( XPath )
        {
            // Node-kind tag stored in m_iNodeType; each class in this file sets its own value (11,
            // 12, 18, 17).
            m_iNodeType = 11;
        }

        public override void Destroy()
        {
            int i  ;
            // Steps by two so only the operand nodes at even indices are destroyed; the odd slots
            // hold boxed short codes, not nodes.
            for ( i = 0; i <= m_listChilds.Count - 1; i = i + 2 )
            {
                TElXPathNode.DestroyNode( m_listChilds[ i ] as TElXPathNode );
            }
            // Clearing drops both the destroyed operands' references and the boxed codes before
            // the base class is torn down.
            m_listChilds.Clear();
            base.Destroy();
        }

    #region Package Private Methods

        /// <summary>
        /// Parses sQuery as an equality expression. It scans left to right, ignoring characters
        /// inside quotes, parentheses and brackets. At each qualifying '=' it parses the text since
        /// the previous cut (iIn) as a relational expression and appends it with its operator code,
        /// and the text after the last cut becomes the final operand. With no top-level '=' the
        /// single relational node is returned unwrapped. If any operand fails to parse, the partial
        /// node is destroyed and null is returned.
        /// </summary>
        public static TElXPathNode CreateNode( string sQuery, TElXPath XPath )
        {
            TElXPathNode Result = default( TElXPathNode );
            // iIn is the start index of the operand currently being collected.
            int iIn         = 0;
            // iInString and iInString2 hold the index of an open single or double quote, or -1
            // when outside a string; while one is set only its own closing quote is looked for, so
            // an '=' inside a literal is never a split point.
            int iInString   = -1;
            int iInString2  = -1;
            // Depth counters for parentheses and square brackets; a split happens only when both
            // are zero, so 'f(a=b)' or 'x[a=b]' stays one operand.
            int iInFunction = 0;
            int iInPath     = 0;
            TElXPathNode Child      = default( TElXPathNode );
            string       sSubQuery  ;
            int          Index      ;
            Index = 0;
            while ( Index <= __Global.ElLength( sQuery ) - 1 )
            {
                if ( iInString != -1 )
                {
                    if ( sQuery[ Index ] == '\'' )
                        iInString = -1;
                }
                else
                    if ( iInString2 != -1 )
                    {
                        if ( sQuery[ Index ] == '\"' )
                            iInString2 = -1;
                    }
                    else
                        switch ( sQuery[ Index ] )
                        {
                            case '\'':
                                iInString = Index;
                                break;
                            case '\"':
                                iInString2 = Index;
                                break;
                            case '(':
                                iInFunction++;
                                break;
                            case ')':
                                iInFunction--;
                                break;
                            case '[':
                                iInPath++;
                                break;
                            case ']':
                                iInPath--;
                                break;
                            case '=':
                                // The '=' must satisfy four conditions. The operand before it must
                                // be non-empty, which means at least one character, or two when
                                // the previous character is '!', so a lone '!' does not count. It
                                // must not be the last character. It must not end '<=' or '>=',
                                // which the relational parser handles. And it must sit at depth
                                // zero. The length test short-circuits before sQuery[Index - 1] is
                                // read when Index is 0.
                                if ( ( Index - iIn + 1 > 2 || ( Index - iIn + 1 > 1 && sQuery[ Index - 1 ] != '!' ) ) && Index < __Global.ElLength( sQuery ) - 1 && ( sQuery[ Index - 1 ] == '!' || ( sQuery[ Index - 1 ] != '<' && sQuery[ Index - 1 ] != '>' ) ) && iInFunction == 0 && iInPath == 0 )
                                {
                                    // For '!=' the '!' is left out of the operand. Example: in 'a
                                    // != b' the '=' is at index 3, so the copy takes 3 - 1 - 0 = 2
                                    // characters, 'a ', which is trimmed to 'a'.
                                    if ( sQuery[ Index - 1 ] == '!' )
                                        sSubQuery = TElXPathNode.CutSpaceHead( TElXPathNode.CutSpaceTail( __Global.XElCopy( sQuery, iIn, Index - 1 - iIn ) ) );
                                    else
                                        sSubQuery = TElXPathNode.CutSpaceHead( TElXPathNode.CutSpaceTail( __Global.XElCopy( sQuery, iIn, Index - iIn ) ) );
                                    // The wrapper node is created only at the first split, so an
                                    // expression without '=' yields the relational node itself.
                                    if ( Result == default( TElXPathNode ) )
                                        Result = new TElEqualityExprNode( XPath );
                                    Child = TElRelationalExprNode.CreateNode( sSubQuery, XPath );
                                    // A failed operand destroys the partially built node,
                                    // including operands already added, and the whole parse
                                    // returns null.
                                    if ( Child == default( TElXPathNode ) )
                                    {
                                        TElXPathNode.DestroyNode( Result );
                                        Result = default( TElXPathNode );
                                        return Result;
                                    }

                                    Result.m_listChilds.Add( Child );

                                    // Operator code stored after each left operand: 2 for '!=', 1
                                    // for '='.
                                    if ( sQuery[ Index - 1 ] == '!' )
                                        Result.m_listChilds.Add( ( short ) 2 );
                                    else
                                        Result.m_listChilds.Add( ( short ) 1 );
                                    // Steps past the '=' and starts the next operand there;
                                    // continue skips the Index++ at the end of the loop. For 'a !=
                                    // b', iIn becomes 4 and the last piece is ' b'.
                                    Index++;
                                    iIn = Index;
                                    continue;
                                }
                                break;
                        }

                Index++;
            }

            // After the loop Index equals the string length, so this copies everything after the
            // last cut; only leading spaces are trimmed here.
            sSubQuery = TElXPathNode.CutSpaceHead( __Global.XElCopy( sQuery, iIn, Index - iIn ) );
            Child = TElRelationalExprNode.CreateNode( sSubQuery, XPath );
            if ( Child == default( TElXPathNode ) )
            {
                TElXPathNode.DestroyNode( Result );
                Result = default( TElXPathNode );
                return Result;
            }

            if ( Result != default( TElXPathNode ) )
            {
                Result.m_listChilds.Add( Child );
            }
            else
            {
                Result = Child;
            }

            // Only resets the local variable; the substring was already passed to the child
            // parser.
            SBUtils.__Global.ReleaseString( ref sSubQuery );
            return Result;
        }

    #endregion

    #region Protected Methods

        /// <summary>
        /// Evaluates the chain pairwise. Operand 0 is evaluated first, then each following operand
        /// is compared with the one before it under the operator between them. The result stays
        /// true only while every pair matches, and evaluation stops at the first false pair, so 'a
        /// = b != c' is evaluated as (a = b) and (b != c). Values with suffix 1 belong to the left
        /// operand and those with suffix 2 or B to the right one.
        /// </summary>
        public TElBoolean GetResBoolean( SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList List )
        {
            // Return value of method GetResBoolean
            TElBoolean Result;
            int         i        ;
            int         Type      = 0;
            SBLists.ArrayList List2     = default( SBLists.ArrayList );
            TElBoolean  Boolean1  = default( TElBoolean );
            TElNumber   Number1   = default( TElNumber );
            TElString   String1   = default( TElString );
            int         Type2     = default( int );
            SBLists.ArrayList List2B    = default( SBLists.ArrayList );
            TElBoolean  Boolean2  = default( TElBoolean );
            TElNumber   Number2   = default( TElNumber );
            TElString   String2   = default( TElString );
            Result = new TElBoolean();
            Result.m_bValue = true;
            Result.m_bIsNaN = false;
            ( m_listChilds[ 0 ] as TElXPathNode ).GetResult( Context, List, ref Type, ref List2, ref Boolean1, ref Number1, ref String1 );
            i = 1;
            // i walks the odd operator slots, and i + 1 is the right operand; the loop also ends
            // as soon as a pair is false.
            while ( i <= m_listChilds.Count - 2 && Result.m_bValue )
            {
                ( m_listChilds[ i + 1 ] as TElXPathNode ).GetResult( Context, List, ref Type2, ref List2B, ref Boolean2, ref Number2, ref String2 );
                // Each pair starts false, and the type branches below decide it.
                Result.m_bValue = false;
                // Type and Type2 are the codes GetResult reported for the left and right operand:
                // 0 node list, 1 boolean, 2 number, 3 string.
                if ( Type == 0 )
                {
                    if ( Type2 == 0 )
                    {
                        Result.m_bValue = true;
                        // Two node lists compare true only if both are non-empty and every
                        // XGetNodeValue value in the left list equals every value in the right
                        // list; the first mismatch ends both loops. Example: left values {x, x}
                        // against right {x} give true, and left {x, y} give false.
                        if ( List2.Count == 0 || List2B.Count == 0 )
                            Result.m_bValue = false;
                        int forLimit1  = List2.Count - 1;
                        for ( int j = 0; j <= forLimit1; j++ )
                        {
                            int forLimit2  = List2B.Count - 1;
                            for ( int k = 0; k <= forLimit2; k++ )
                            {
                                if ( __Global.XGetNodeValue( List2[ j ] as SBXMLCore.TElXMLDOMNode ) == __Global.XGetNodeValue( List2B[ k ] as SBXMLCore.TElXMLDOMNode ) )
                                {
                                    Result.m_bValue = true;
                                }
                                else
                                {
                                    Result.m_bValue = false;
                                }
                                if ( !Result.m_bValue )
                                    break;
                            }
                            if ( !Result.m_bValue )
                                break;
                        }
                    }
                    else if ( Type2 == 1 )
                    {
                        // An empty node list equals a boolean that is NaN or false. Otherwise each
                        // node, converted by boolean_func, must equal the boolean, and each
                        // converted value is freed right away.
                        if ( List2.Count == 0 && ( Boolean2.IsNaN() || !Boolean2.GetValue() ) )
                            Result.m_bValue = true;
                        int forLimit3  = List2.Count - 1;
                        for ( int j = 0; j <= forLimit3; j++ )
                        {
                            Boolean1 = boolean_func( List2[ j ] as SBXMLCore.TElXMLDOMNode );
                            if ( !Boolean1.IsNaN() && !Boolean2.IsNaN() && Boolean1.GetValue() == Boolean2.GetValue() )
                                Result.m_bValue = true;
                            else
                                Result.m_bValue = false;
                            ReleaseObject( ref Boolean1 );
                            if ( !Result.m_bValue )
                                break;
                        }
                    }
                    else if ( Type2 == 2 )
                    {
                        // Same rule for numbers. An empty list equals a NaN or zero number;
                        // otherwise each node's number_func value must equal Number2, and NaN on
                        // either side fails.
                        if ( List2.Count == 0 && ( Number2.IsNaN() || Number2.GetReal() == 0 ) )
                            Result.m_bValue = true;
                        int forLimit4  = List2.Count - 1;
                        for ( int j = 0; j <= forLimit4; j++ )
                        {
                            Number1 = number_func( List2[ j ] as SBXMLCore.TElXMLDOMNode );
                            if ( !Number1.IsNaN() && !Number2.IsNaN() && Number1.GetReal() == Number2.GetReal() )
                                Result.m_bValue = true;
                            else
                                Result.m_bValue = false;
                            ReleaseObject( ref Number1 );
                            if ( !Result.m_bValue )
                                break;
                        }
                    }
                    else if ( Type2 == 3 )
                    {
                        // For strings, an empty list equals a NaN or zero-length string; otherwise
                        // each node's string_func value must match String2.
                        if ( List2.Count == 0 && ( String2.IsNaN() || __Global.ElLength( String2.GetValue() ) == 0 ) )
                            Result.m_bValue = true;
                        int forLimit5  = List2.Count - 1;
                        for ( int j = 0; j <= forLimit5; j++ )
                        {
                            String1 = string_func( List2[ j ] as SBXMLCore.TElXMLDOMNode );
                            if ( !String1.IsNaN() && !String2.IsNaN() && String1.GetValue() == String2.GetValue() )
                                Result.m_bValue = true;
                            else
                                Result.m_bValue = false;
                            ReleaseObject( ref String1 );
                            if ( !Result.m_bValue )
                                break;
                        }
                    }
                }
                else if ( Type == 1 )
                {
                    if ( Type2 == 0 )
                    {
                        // Mirror of the list-against-boolean case, with the boolean on the left
                        // and the list on the right.
                        if ( List2B.Count == 0 && ( Boolean1.IsNaN() || !Boolean1.GetValue() ) )
                            Result.m_bValue = true;
                        int forLimit6  = List2B.Count - 1;
                        for ( int k = 0; k <= forLimit6; k++ )
                        {
                            Boolean2 = boolean_func( List2B[ k ] as SBXMLCore.TElXMLDOMNode );
                            if ( !Boolean1.IsNaN() && !Boolean2.IsNaN() && Boolean1.GetValue() == Boolean2.GetValue() )
                                Result.m_bValue = true;
                            else
                                Result.m_bValue = false;
                            ReleaseObject( ref Boolean2 );
                            if ( !Result.m_bValue )
                                break;
                        }
                    }
                    else
                    {
                        // A number or string on the right is converted to a boolean for the
                        // comparison, and a boolean right operand is used as it is. Only a
                        // converted value is freed here, so the right operand itself survives to
                        // become the next left operand.
                        if ( Type2 == 2 )
                            Boolean2 = boolean_func( Number2 );
                        else if ( Type2 == 3 )
                            Boolean2 = boolean_func( String2 );
                        if ( !Boolean1.IsNaN() && !Boolean2.IsNaN() && Boolean1.GetValue() == Boolean2.GetValue() )
                            Result.m_bValue = true;
                        else
                            Result.m_bValue = false;
                        if ( ( Type2 == 2 || Type2 == 3 ) && Boolean2 != default( TElBoolean ) )
                            ReleaseObject( ref Boolean2 );
                    }
                }
                else if ( Type == 2 )
                {
                    if ( Type2 == 0 )
                    {
                        // Mirror of list-against-number, with the number on the left; an empty
                        // list equals a NaN or zero number.
                        if ( List2B.Count == 0 && ( Number1.IsNaN() || Number1.GetReal() == 0 ) )
                            Result.m_bValue = true;
                        int forLimit7  = List2B.Count - 1;
                        for ( int k = 0; k <= forLimit7; k++ )
                        {
                            Number2 = number_func( List2B[ k ] as SBXMLCore.TElXMLDOMNode );
                            if ( !Number1.IsNaN() && !Number2.IsNaN() && Number1.GetReal() == Number2.GetReal() )
                                Result.m_bValue = true;
                            else
                                Result.m_bValue = false;
                            ReleaseObject( ref Number2 );
                            if ( !Result.m_bValue )
                                break;
                        }
                    }
                    else if ( Type2 == 1 )
                    {
                        // Number against boolean compares as booleans. The number is converted
                        // into Boolean1, which is freed straight away, and Number1 itself is freed
                        // below as the left value.
                        Boolean1 = boolean_func( Number1 );
                        if ( !Boolean1.IsNaN() && !Boolean2.IsNaN() && Boolean1.GetValue() == Boolean2.GetValue() )
                            Result.m_bValue = true;
                        else
                            Result.m_bValue = false;
                        ReleaseObject( ref Boolean1 );
                    }
                    else
                    {
                        // Number against number compares directly. A string on the right is
                        // converted with number_func, and that converted copy is freed afterwards.
                        if ( Type2 == 3 )
                            Number2 = number_func( String2 );
                        if ( !Number1.IsNaN() && !Number2.IsNaN() && Number1.GetReal() == Number2.GetReal() )
                            Result.m_bValue = true;
                        else
                            Result.m_bValue = false;
                        if ( Type2 == 3 && Number2 != default( TElNumber ) )
                            ReleaseObject( ref Number2 );
                    }
                }
                else if ( Type == 3 )
                {
                    if ( Type2 == 0 )
                    {
                        // Mirror of list-against-string, with the string on the left.
                        if ( List2B.Count == 0 && ( String1.IsNaN() || __Global.ElLength( String1.GetValue() ) == 0 ) )
                            Result.m_bValue = true;
                        int forLimit8  = List2B.Count - 1;
                        for ( int k = 0; k <= forLimit8; k++ )
                        {
                            String2 = string_func( List2B[ k ] as SBXMLCore.TElXMLDOMNode );
                            if ( !String1.IsNaN() && !String2.IsNaN() && String1.GetValue() == String2.GetValue() )
                                Result.m_bValue = true;
                            else
                                Result.m_bValue = false;
                            ReleaseObject( ref String2 );
                            if ( !Result.m_bValue )
                                break;
                        }
                    }
                    else if ( Type2 == 1 )
                    {
                        // String against boolean, and string against number below, convert the
                        // left string to the right operand's type; the temporary is freed right
                        // after the comparison.
                        Boolean1 = boolean_func( String1 );
                        if ( !Boolean1.IsNaN() && !Boolean2.IsNaN() && Boolean1.GetValue() == Boolean2.GetValue() )
                            Result.m_bValue = true;
                        else
                            Result.m_bValue = false;
                        ReleaseObject( ref Boolean1 );
                    }
                    else if ( Type2 == 2 )
                    {
                        Number1 = number_func( String1 );
                        if ( !Number1.IsNaN() && !Number2.IsNaN() && Number1.GetReal() == Number2.GetReal() )
                            Result.m_bValue = true;
                        else
                            Result.m_bValue = false;
                        ReleaseObject( ref Number1 );
                    }
                    else if ( Type2 == 3 )
                    {
                        // Two strings compare by value; NaN on either side makes them unequal, as
                        // in every branch above.
                        if ( !String1.IsNaN() && !String2.IsNaN() && String1.GetValue() == String2.GetValue() )
                            Result.m_bValue = true;
                        else
                            Result.m_bValue = false;
                    }
                }
                // Code 2 ('!=') negates the outcome of whichever branch ran, including the NaN
                // cases, so a NaN operand with '!=' yields true.
                if ( ( short ) m_listChilds[ i ] == 2 )
                    Result.m_bValue = !Result.m_bValue;
                // The left operand is no longer needed and is freed by its type. The right operand
                // then either becomes the next left operand or is freed too.
                if ( Type == 0 )
                {
                    ReleaseObject( ref List2 );
                }
                else if ( Type == 1 )
                {
                    ReleaseObject( ref Boolean1 );
                }
                else if ( Type == 2 )
                {
                    ReleaseObject( ref Number1 );
                }
                else if ( Type == 3 )
                {
                    ReleaseObject( ref String1 );
                }
                // On a false pair the right operand is freed by its own type and evaluation stops,
                // giving false for the whole chain.
                if ( !Result.m_bValue )
                {
                    if ( Type2 == 0 )
                    {
                        ReleaseObject( ref List2B );
                    }
                    else if ( Type2 == 1 )
                    {
                        ReleaseObject( ref Boolean2 );
                    }
                    else if ( Type2 == 2 )
                    {
                        ReleaseObject( ref Number2 );
                    }
                    else if ( Type2 == 3 )
                    {
                        ReleaseObject( ref String2 );
                    }
                    break;
                }
                // Shift: the right operand's values become the left ones for the next pair; the
                // variables of all four types are carried along together.
                Type = Type2;
                List2 = List2B;
                Boolean1 = Boolean2;
                Number1 = Number2;
                String1 = String2;
                i = i + 2;
            }
            // Frees the left operand still held when the loop ends, whether after the last pair or
            // after an early stop.
            ReleaseObject( ref List2 );
            ReleaseObject( ref Boolean1 );
            ReleaseObject( ref Number1 );
            ReleaseObject( ref String1 );
            return Result;
        }

    #endregion

        /// <summary>
        /// Lets a typed variable go through FreeAndNil, which takes a ref object. The reference is
        /// copied into an object local and passed in, and whatever FreeAndNil leaves there is
        /// written back cast to T.
        /// </summary>
        private static void ReleaseObject<T>( ref T Obj ) where T : class
        {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil( ref Temp );
            Obj = Temp as T;
        }
    }

    /// <summary>
    /// Node for a chain of '&lt;', '&gt;', '&lt;=' and '&gt;=' comparisons, laid out like the
    /// equality node: operands at even indices of m_listChilds and short codes at odd ones (1
    /// '&lt;', 2 '&gt;', 3 '&lt;=', 4 '&gt;=').
    /// </summary>
    public class TElRelationalExprNode : TElXPathNode
    {
        public TElRelationalExprNode( TElXPath XPath ) : base( XPath )
        {
            m_iNodeType = 12;
        }

        public override void Destroy()
        {
            int i  ;
            // Only even slots hold nodes; odd slots are boxed operator codes.
            for ( i = 0; i <= m_listChilds.Count - 1; i = i + 2 )
            {
                TElXPathNode.DestroyNode( m_listChilds[ i ] as TElXPathNode );
            }
            m_listChilds.Clear();
            base.Destroy();
        }

    #region Package Private Methods

        /// <summary>
        /// Parses sQuery as a relational expression, scanning the way the equality parser does but
        /// cutting at top-level '&lt;' and '&gt;' and parsing each piece as an additive expression.
        /// A query without a top-level comparison returns the additive node unwrapped, and any
        /// piece that fails makes the whole call return null after the partial node is destroyed.
        /// </summary>
        public static TElXPathNode CreateNode( string sQuery, TElXPath XPath )
        {
            TElXPathNode Result = default( TElXPathNode );
            int iIn         = 0;
            int iInString   = -1;
            int iInString2  = -1;
            int iInFunction = 0;
            int iInPath     = 0;
            TElXPathNode Child      = default( TElXPathNode );
            string       sSubQuery  ;
            int          Index      ;
            Index = 0;
            while ( Index <= __Global.ElLength( sQuery ) - 1 )
            {
                if ( iInString != -1 )
                {
                    if ( sQuery[ Index ] == '\'' )
                        iInString = -1;
                }
                else
                    if ( iInString2 != -1 )
                    {
                        if ( sQuery[ Index ] == '\"' )
                            iInString2 = -1;
                    }
                    else
                        switch ( sQuery[ Index ] )
                        {
                            case '\'':
                                iInString = Index;
                                break;
                            case '\"':
                                iInString2 = Index;
                                break;
                            case '(':
                                iInFunction++;
                                break;
                            case ')':
                                iInFunction--;
                                break;
                            case '[':
                                iInPath++;
                                break;
                            case ']':
                                iInPath--;
                                break;
                            case '<': case '>':
                                // A cut needs at least one operand character before the operator
                                // (Index > iIn). The operator must not be the last character and
                                // must be outside parentheses and brackets; quoted text never
                                // reaches this switch.
                                if ( Index - iIn + 1 > 1 && Index < __Global.ElLength( sQuery ) - 1 && ( iInFunction == 0 && iInPath == 0 ) )
                                {
                                    sSubQuery = TElXPathNode.CutSpaceHead( TElXPathNode.CutSpaceTail( __Global.XElCopy( sQuery, iIn, Index - iIn ) ) );
                                    if ( Result == default( TElXPathNode ) )
                                        Result = new TElRelationalExprNode( XPath );
                                    Child = TElAdditiveExprNode.CreateNode( sSubQuery, XPath );
                                    if ( Child == default( TElXPathNode ) )
                                    {
                                        TElXPathNode.DestroyNode( Result );
                                        Result = default( TElXPathNode );
                                        return Result;
                                    }

                                    Result.m_listChilds.Add( Child );

                                    // A following '=' makes the operator '<=' (code 3) or '>='
                                    // (code 4) and consumes the '='; otherwise '<' is code 1 and
                                    // '>' is code 2. Example: 'a<=b' has '<' at index 1 and '=' at
                                    // 2, so the code is 3 and the next operand starts at index 3,
                                    // giving 'b'.
                                    if ( __Global.ElLength( sQuery ) - 1 >= Index + 1 && sQuery[ Index + 1 ] == '=' )
                                    {
                                        if ( sQuery[ Index ] == '>' )
                                            Result.m_listChilds.Add( ( short ) 4 );
                                        else
                                            Result.m_listChilds.Add( ( short ) 3 );
                                        Index++;
                                    }
                                    else
                                        if ( sQuery[ Index ] == '>' )
                                            Result.m_listChilds.Add( ( short ) 2 );
                                        else
                                            Result.m_listChilds.Add( ( short ) 1 );
                                    Index++;
                                    if ( __Global.ElLength( sQuery ) - 1 >= Index + 1 && sQuery[ Index + 1 ] == '=' )
                                        Index++;
                                    // The next operand starts after the operator; continue skips
                                    // the normal Index++.
                                    iIn = Index;
                                    continue;
                                }
                                break;
                        }

                Index++;
            }

            // Remainder after the last cut; only leading spaces are trimmed here.
            sSubQuery = TElXPathNode.CutSpaceHead( __Global.XElCopy( sQuery, iIn, Index - iIn ) );
            Child = TElAdditiveExprNode.CreateNode( sSubQuery, XPath );
            if ( Child == default( TElXPathNode ) )
            {
                TElXPathNode.DestroyNode( Result );
                Result = default( TElXPathNode );
                return Result;
            }

            if ( Result != default( TElXPathNode ) )
            {
                Result.m_listChilds.Add( Child );
            }
            else
            {
                Result = Child;
            }

            SBUtils.__Global.ReleaseString( ref sSubQuery );
            return Result;
        }

    #endregion

    #region Protected Methods

        /// <summary>
        /// Evaluates the chain pairwise like the equality node, but every comparison is numeric.
        /// Each operand, or each node of a node list, is converted with number_func and tested with
        /// the operator code between the two operands. The result stays true only while each
        /// comparison holds, and NaN on either side makes it false. Result is not reset per pair,
        /// so a pair that compares nothing keeps the previous value.
        /// </summary>
        public TElBoolean GetResBoolean( SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList List )
        {
            // Return value of method GetResBoolean
            TElBoolean Result;
            int         i        ;
            int         Type      = 0;
            SBLists.ArrayList List2     = default( SBLists.ArrayList );
            TElBoolean  Boolean1  = default( TElBoolean );
            TElNumber   Number1   = default( TElNumber );
            TElString   String1   = default( TElString );
            int         Type2     = default( int );
            SBLists.ArrayList List2B    = default( SBLists.ArrayList );
            TElBoolean  Boolean2  = default( TElBoolean );
            TElNumber   Number2   = default( TElNumber );
            TElString   String2   = default( TElString );
            Result = new TElBoolean();
            Result.m_bValue = true;
            Result.m_bIsNaN = false;
            ( m_listChilds[ 0 ] as TElXPathNode ).GetResult( Context, List, ref Type, ref List2, ref Boolean1, ref Number1, ref String1 );
            int forLimit9  = m_listChilds.Count - 2;
            // i walks the operator slots, and the operand after each operator is evaluated as the
            // right side.
            for ( i = 1; i <= forLimit9; i += 2 )
            {
                ( m_listChilds[ i + 1 ] as TElXPathNode ).GetResult( Context, List, ref Type2, ref List2B, ref Boolean2, ref Number2, ref String2 );
                if ( Type == 0 )
                {
                    if ( Type2 == 0 )
                    {
                        // For two node lists, every pairing of one node from each list is
                        // converted to numbers and must satisfy the operator. The first NaN or
                        // failing pair stops both loops, and if either list is empty no pairing is
                        // compared. Example: left {1, 2} < right {3} is true, while left {1, 4} <
                        // right {3} is false.
                        int forLimit10  = List2.Count - 1;
                        for ( int j = 0; j <= forLimit10; j++ )
                        {
                            int forLimit11  = List2B.Count - 1;
                            for ( int k = 0; k <= forLimit11; k++ )
                            {
                                Number1 = number_func( List2[ j ] as SBXMLCore.TElXMLDOMNode );
                                Number2 = number_func( List2B[ k ] as SBXMLCore.TElXMLDOMNode );
                                // NaN on either side fails the comparison; both converted numbers
                                // are freed before leaving the inner loop.
                                if ( Number1.IsNaN() || Number2.IsNaN() )
                                {
                                    ReleaseObject( ref Number1 );
                                    ReleaseObject( ref Number2 );
                                    Result.m_bValue = false;
                                    break;
                                }
                                // Operator codes: 2 '>', 4 '>=', 1 '<', 3 '<='.
                                if ( ( short ) m_listChilds[ i ] == 2 )
                                    Result.m_bValue = Number1.GetReal() > Number2.GetReal();
                                else if ( ( short ) m_listChilds[ i ] == 4 )
                                    Result.m_bValue = Number1.GetReal() >= Number2.GetReal();
                                else if ( ( short ) m_listChilds[ i ] == 1 )
                                    Result.m_bValue = Number1.GetReal() < Number2.GetReal();
                                else if ( ( short ) m_listChilds[ i ] == 3 )
                                    Result.m_bValue = Number1.GetReal() <= Number2.GetReal();
                                ReleaseObject( ref Number1 );
                                ReleaseObject( ref Number2 );
                                if ( !Result.m_bValue )
                                    break;
                            }
                            if ( !Result.m_bValue )
                                break;
                        }
                    }
                    else
                    {
                        // For a list against a scalar, a boolean or string on the right is
                        // converted to a number once, and a number is used as it is. Each node is
                        // then converted in turn and must satisfy the operator against that
                        // number.
                        if ( Type2 == 1 )
                            Number2 = number_func( Boolean2 );
                        else if ( Type2 == 3 )
                            Number2 = number_func( String2 );
                        int forLimit12  = List2.Count - 1;
                        for ( int j = 0; j <= forLimit12; j++ )
                        {
                            Number1 = number_func( List2[ j ] as SBXMLCore.TElXMLDOMNode );
                            if ( Number1.IsNaN() || Number2.IsNaN() )
                            {
                                ReleaseObject( ref Number1 );
                                Result.m_bValue = false;
                                break;
                            }
                            if ( ( short ) m_listChilds[ i ] == 2 )
                                Result.m_bValue = Number1.GetReal() > Number2.GetReal();
                            else if ( ( short ) m_listChilds[ i ] == 4 )
                                Result.m_bValue = Number1.GetReal() >= Number2.GetReal();
                            else if ( ( short ) m_listChilds[ i ] == 1 )
                                Result.m_bValue = Number1.GetReal() < Number2.GetReal();
                            else if ( ( short ) m_listChilds[ i ] == 3 )
                                Result.m_bValue = Number1.GetReal() <= Number2.GetReal();
                            ReleaseObject( ref Number1 );
                            if ( !Result.m_bValue )
                                break;
                        }
                        // Only a converted number is freed; an original number stays as the right
                        // operand for the next pair.
                        if ( Type2 == 1 || Type2 == 3 )
                            ReleaseObject( ref Number2 );
                    }
                }
                else
                {
                    // A scalar on the left is converted to a number once if it is a boolean or
                    // string; a number left operand is used directly.
                    if ( Type == 1 )
                        Number1 = number_func( Boolean1 );
                    else if ( Type == 3 )
                        Number1 = number_func( String1 );
                    // For a scalar against a list, each node of the right list is converted and
                    // compared with the left number.
                    if ( Type2 == 0 )
                    {
                        int forLimit13  = List2B.Count - 1;
                        for ( int j = 0; j <= forLimit13; j++ )
                        {
                            Number2 = number_func( List2B[ j ] as SBXMLCore.TElXMLDOMNode );
                            if ( Number1.IsNaN() || Number2.IsNaN() )
                            {
                                ReleaseObject( ref Number2 );
                                Result.m_bValue = false;
                                break;
                            }
                            if ( ( short ) m_listChilds[ i ] == 2 )
                                Result.m_bValue = Number1.GetReal() > Number2.GetReal();
                            else if ( ( short ) m_listChilds[ i ] == 4 )
                                Result.m_bValue = Number1.GetReal() >= Number2.GetReal();
                            else if ( ( short ) m_listChilds[ i ] == 1 )
                                Result.m_bValue = Number1.GetReal() < Number2.GetReal();
                            else if ( ( short ) m_listChilds[ i ] == 3 )
                                Result.m_bValue = Number1.GetReal() <= Number2.GetReal();
                            ReleaseObject( ref Number2 );
                            if ( !Result.m_bValue )
                                break;
                        }
                    }
                    else
                    {
                        if ( Type2 == 1 )
                            Number2 = number_func( Boolean2 );
                        else if ( Type2 == 3 )
                            Number2 = number_func( String2 );
                        // Scalar against scalar is a single comparison. On NaN the break leaves
                        // the pair loop at once and skips the per-pair releases below; the calls
                        // after the loop release the left operand variables.
                        if ( Number1.IsNaN() || Number2.IsNaN() )
                        {
                            if ( Type2 == 1 || Type2 == 3 )
                                ReleaseObject( ref Number2 );
                            Result.m_bValue = false;
                            break;
                        }
                        if ( ( short ) m_listChilds[ i ] == 2 )
                            Result.m_bValue = Number1.GetReal() > Number2.GetReal();
                        else if ( ( short ) m_listChilds[ i ] == 4 )
                            Result.m_bValue = Number1.GetReal() >= Number2.GetReal();
                        else if ( ( short ) m_listChilds[ i ] == 1 )
                            Result.m_bValue = Number1.GetReal() < Number2.GetReal();
                        else if ( ( short ) m_listChilds[ i ] == 3 )
                            Result.m_bValue = Number1.GetReal() <= Number2.GetReal();
                        if ( Type2 == 1 || Type2 == 3 )
                            ReleaseObject( ref Number2 );
                    }
                    // Frees the number converted from a boolean or string left operand; the
                    // original left value is freed just below.
                    if ( Type == 1 || Type == 3 )
                        ReleaseObject( ref Number1 );
                }
                // Frees the left operand by its type. On a false pair the right operand is freed
                // as well and the chain stops.
                if ( Type == 0 )
                {
                    ReleaseObject( ref List2 );
                }
                else if ( Type == 1 )
                {
                    ReleaseObject( ref Boolean1 );
                }
                else if ( Type == 2 )
                {
                    ReleaseObject( ref Number1 );
                }
                else if ( Type == 3 )
                {
                    ReleaseObject( ref String1 );
                }
                if ( !Result.m_bValue )
                {
                    if ( Type2 == 0 )
                    {
                        ReleaseObject( ref List2B );
                    }
                    else if ( Type2 == 1 )
                    {
                        ReleaseObject( ref Boolean2 );
                    }
                    else if ( Type2 == 2 )
                    {
                        ReleaseObject( ref Number2 );
                    }
                    else if ( Type2 == 3 )
                    {
                        ReleaseObject( ref String2 );
                    }
                    break;
                }
                // A true pair hands the right operand over as the next left operand.
                Type = Type2;
                List2 = List2B;
                Boolean1 = Boolean2;
                Number1 = Number2;
                String1 = String2;
            }
            // Releases the left operand still held after the loop finishes or breaks.
            ReleaseObject( ref List2 );
            ReleaseObject( ref Boolean1 );
            ReleaseObject( ref Number1 );
            ReleaseObject( ref String1 );
            return Result;
        }

    #endregion

        /// <summary>
        /// Same helper as in the equality node: routes a typed reference through FreeAndNil's ref
        /// object parameter and writes the result back as T.
        /// </summary>
        private static void ReleaseObject<T>( ref T Obj ) where T : class
        {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil( ref Temp );
            Obj = Temp as T;
        }
    }

    /// <summary>
    /// Leaf node for a literal, keeping the text that GetLiteral extracted in sLiteral.
    /// </summary>
    public class TElLiteralNode : TElXPathNode
    {
        internal string sLiteral;

        public TElLiteralNode( TElXPath XPath ) : base( XPath )
        {
            m_iNodeType = 18;
            // Starts empty until CreateNode stores the parsed text.
            sLiteral = SBXMLDefs.__Global.EmptyXMLString;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString( ref sLiteral );
            base.Destroy();
        }

    #region Package Private Methods

        /// <summary>
        /// Accepts the query only when, after trimming spaces at both ends, GetLiteral succeeds and
        /// leaves nothing behind, so the whole string must be a single literal; otherwise it
        /// returns null. GetLiteral writes the rest of the text back into sQuery and the literal
        /// text into the local sLiteral.
        /// </summary>
        public static TElXPathNode CreateNode( string sQuery, TElXPath XPath )
        {
            TElXPathNode Result = default( TElXPathNode );
            string       sLiteral   = default( string );
            sQuery = TElXPathNode.CutSpaceHead( TElXPathNode.CutSpaceTail( sQuery ) );
            if ( !TElXPathNode.GetLiteral( sQuery, ref sQuery, ref sLiteral ) || __Global.ElLength( sQuery ) != 0 )
            {
                return Result;
            }

            Result = new TElLiteralNode( XPath );
            ( Result as TElLiteralNode ).sLiteral = sLiteral;
            // Releasing the local only resets that variable; the node's field keeps its own
            // reference to the string.
            SBUtils.__Global.ReleaseString( ref sLiteral );
            return Result;
        }

    #endregion
    }

    /// <summary>
    /// Leaf node for a variable reference written '$name' or '$prefix:name'; Prefix is empty when
    /// no prefix was given.
    /// </summary>
    public class TElVariableReferenceNode : TElXPathNode
    {
        private string Prefix;
        private string LocalPart;

        public TElVariableReferenceNode( TElXPath XPath ) : base( XPath )
        {
            m_iNodeType = 17;
            Prefix = SBXMLDefs.__Global.EmptyXMLString;
            LocalPart = SBXMLDefs.__Global.EmptyXMLString;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString( ref Prefix );
            SBUtils.__Global.ReleaseString( ref LocalPart );
            base.Destroy();
        }

    #region Package Private Methods

        /// <summary>
        /// Parses '$' followed by one NCName, optionally followed by ':' and a second NCName.
        /// GetNCName returns the name it read and writes the remaining text back into sQuery.
        /// Returns null on an empty query, a missing '$', an empty name, or text after the first
        /// name that is not ':' plus a name. Example: '$ns:v' gives Prefix 'ns' and LocalPart 'v',
        /// while '$v' gives Prefix '' and LocalPart 'v'.
        /// </summary>
        public static TElXPathNode CreateNode( string sQuery, TElXPath XPath )
        {
            TElXPathNode Result = default( TElXPathNode );
            string       Prefix     ;
            string       LocalPart  = default( string );
            if ( __Global.ElLength( sQuery ) == 0 )
                return Result;
            if ( sQuery[ 0 ] != '$' )
                return Result;
            // Copying from index 1 drops the leading '$' before the name is read.
            Prefix = TElXPathNode.GetNCName( __Global.XElCopy( sQuery, 1, __Global.ElLength( sQuery ) - 1 ), ref sQuery );
            if ( __Global.ElLength( Prefix ) == 0 )
                return Result;
            if ( __Global.ElLength( sQuery ) > 0 )
            {
                if ( sQuery[ 0 ] != ':' )
                    return Result;
                LocalPart = TElXPathNode.GetNCName( __Global.XElCopy( sQuery, 1, __Global.ElLength( sQuery ) - 1 ), ref sQuery );
                if ( __Global.ElLength( LocalPart ) == 0 )
                    return Result;
                Result = new TElVariableReferenceNode( XPath );
                ( Result as TElVariableReferenceNode ).Prefix = Prefix;
                ( Result as TElVariableReferenceNode ).LocalPart = LocalPart;
            }
            else
            {
                // With no colon, the single name read is the local part and the prefix stays
                // empty.
                Result = new TElVariableReferenceNode( XPath );
                ( Result as TElVariableReferenceNode ).Prefix = "";
                ( Result as TElVariableReferenceNode ).LocalPart = Prefix;
            }

            // These only reset the locals; the node's fields keep their own references.
            SBUtils.__Global.ReleaseString( ref Prefix );
            SBUtils.__Global.ReleaseString( ref LocalPart );
            return Result;
        }

        /// <summary>
        /// Resolves the variable through the owning TElXPath by its full name, 'prefix:local' or
        /// just 'local'. It reports the value in the type-code form the comparison nodes consume: 0
        /// with a node list, 1 boolean, 2 number, 3 string. All outputs are reset first, so a
        /// missing variable or a value of any other type leaves iType at -1 and every output null.
        /// </summary>
        public void GetResultLocal( SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList InList, ref int iType, ref SBLists.ArrayList List, ref TElBoolean bBoolean, ref TElNumber nNumber, ref TElString sString )
        {
            object Source         ;
            string     sVariableName  = default( string );
            if ( __Global.ElLength( Prefix ) > 0 )
                sVariableName = Prefix + ":";
            sVariableName = sVariableName + LocalPart;
            Source = m_XPath.GetVariableValue( sVariableName );
            iType = -1;
            List = null;
            bBoolean = null;
            nNumber = null;
            sString = null;
            if ( Source == default( object ) )
            {
                return;
            }

            // Copies the node set's entries into a new ArrayList, so the caller owns the list and
            // can free it without touching the stored node set.
            if ( Source is SBXMLCore.TElXMLNodeSet )
            {
                iType = 0;
                List = new SBLists.ArrayList();
                SBXMLCore.TElXMLNodeSet NodeSet = Source as SBXMLCore.TElXMLNodeSet;
                int forLimit14  = NodeSet.Count - 1;
                for ( int i = 0; i <= forLimit14; i++ )
                    List.Add( NodeSet[ i ] );
            }
            else if ( Source is TElBoolean )
            {
                // Scalar values are copied field by field into new objects, so a caller that frees
                // what it receives, as the comparison nodes do, leaves the variable's stored value
                // intact.
                iType = 1;
                TElBoolean SourceBoolean = Source as TElBoolean;
                bBoolean = new TElBoolean();
                bBoolean.m_bValue = SourceBoolean.m_bValue;
                bBoolean.m_bIsNaN = SourceBoolean.m_bIsNaN;
            }
            else if ( Source is TElNumber )
            {
                iType = 2;
                TElNumber SourceNumber = Source as TElNumber;
                nNumber = new TElNumber();
                nNumber.m_sInt = SourceNumber.m_sInt;
                nNumber.m_sFraction = SourceNumber.m_sFraction;
                nNumber.m_bIsNaN = SourceNumber.m_bIsNaN;
                nNumber.m_bIsNegatif = SourceNumber.m_bIsNegatif;
            }
            else if ( Source is TElString )
            {
                iType = 3;
                TElString SourceString = Source as TElString;
                sString = new TElString();
                sString.m_sValue = SourceString.m_sValue;
                sString.m_bIsNaN = SourceString.m_bIsNaN;
            }
            SBUtils.__Global.ReleaseString( ref sVariableName );
        }

    #endregion
    }
}
