-- MariaDB DDL for the coupon (XF_TICKET*), gift (XF_SALESGIFT*, XF_SALESOFGIFT*, XF_GIFTBAG*,
-- XF_VIPGAME*, XF_VIPLARGESS*), sales (XF_TRANS*), tender/reason and gift-stock (EB_ITEM_*) tables.
-- Run with sql_mode=ORACLE and lower_case_table_names=1. Columns are the entity properties in
-- src/Model plus the columns the raw SQL in src reads or writes.

CREATE TABLE eb_item (
  xf_itemdesci varchar(1000),
  xf_itemno varchar(200)
);

CREATE TABLE eb_item_costadjd (
  xf_adjvalue decimal(18,4),
  xf_costadjno decimal(18,4),
  xf_plu varchar(200)
);

CREATE TABLE eb_item_costadjh (
  xf_costadjno varchar(200) NOT NULL,
  xf_adjtype varchar(200),
  xf_localstorecode varchar(200),
  xf_status varchar(200),
  PRIMARY KEY (xf_costadjno)
);

CREATE TABLE eb_item_costbal (
  xf_aucost decimal(18,4),
  xf_qty decimal(18,4),
  xf_baldate datetime,
  xf_style varchar(200)
);

CREATE TABLE eb_item_giftuseh (
  xf_docno varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_ticketledgerid varchar(200),
  xf_bonusledgerid varchar(200),
  xf_mallid varchar(200),
  xf_parentno varchar(200),
  xf_receive_date varchar(200),
  xf_remarks varchar(1000),
  xf_storecode varchar(200),
  xf_txdate datetime,
  xf_txtype varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_docno)
);

CREATE TABLE eb_item_giftuseitem (
  eb_id varchar(200) NOT NULL,
  eb_itemruleid varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  xf_docno varchar(200),
  xf_itemno varchar(200),
  xf_qty decimal(18,4),
  xf_storecode varchar(200),
  xf_txdate datetime,
  xf_type varchar(200),
  PRIMARY KEY (eb_id)
);

CREATE TABLE eb_item_grh (
  xf_grno varchar(200),
  xf_grstorecode varchar(200),
  xf_status varchar(200),
  xf_suppcode varchar(200),
  xf_grdate datetime,
  xf_confirmdate datetime,
  xf_confirmby varchar(200),
  xf_unconfirmdate datetime,
  xf_unconfirmby varchar(200),
  xf_version varchar(200),
  eb_create_datetime datetime,
  eb_createby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_lastmodifyby varchar(200)
);

CREATE TABLE eb_item_gritem (
  xf_grno varchar(200),
  xf_grstorecode varchar(200),
  xf_intrqty decimal(18,4),
  xf_itemttlcost decimal(18,4),
  xf_plu varchar(200)
);

CREATE TABLE eb_item_group (
  xf_group varchar(200) NOT NULL,
  xf_day_exchange decimal(18,4),
  xf_desc varchar(1000),
  xf_month_exchange decimal(18,4),
  xf_parent_code varchar(200),
  xf_seq varchar(200),
  xf_total_exchange decimal(18,4),
  xf_year_exchange decimal(18,4),
  PRIMARY KEY (xf_group)
);

CREATE TABLE eb_item_gth (
  eb_create_datetime datetime,
  xf_gtno varchar(200),
  xf_gtstorecode varchar(200),
  xf_status varchar(200),
  xf_suppcode varchar(200),
  xf_gtdate datetime,
  eb_lastmodify_datetime datetime,
  eb_lastmodifyby varchar(200),
  xf_version varchar(200)
);

CREATE TABLE eb_item_gtitem (
  xf_gtdate datetime,
  xf_gtno varchar(200),
  xf_gtstorecode varchar(200),
  xf_item_price decimal(18,4),
  xf_notaxsuppucost decimal(18,4),
  xf_plu varchar(200),
  xf_qty decimal(18,4),
  xf_suppttlcost decimal(18,4)
);

CREATE TABLE eb_item_itemdm (
  eb_createby varchar(200),
  eb_lastmodifyby varchar(200),
  xf_amt decimal(18,4),
  xf_bonus decimal(18,4),
  xf_cost decimal(18,4),
  xf_costcenter varchar(200),
  xf_docno varchar(200),
  xf_itemlotnum varchar(200),
  xf_plu varchar(200),
  xf_postdate datetime,
  xf_qty decimal(18,4),
  xf_storecode varchar(200),
  xf_style varchar(200),
  xf_suppcode varchar(200),
  xf_txdate datetime,
  xf_txtype varchar(200),
  xf_userid varchar(200)
);

CREATE TABLE eb_item_itemext (
  xf_storecode varchar(200) NOT NULL,
  xf_plu varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_lastmodifyby varchar(200),
  xf_aucost decimal(18,4),
  xf_costcenter varchar(200),
  xf_dlflag varchar(200),
  xf_itemlotnum varchar(200),
  xf_qoh decimal(18,4),
  xf_style varchar(200),
  PRIMARY KEY (xf_storecode, xf_plu)
);

CREATE TABLE eb_item_itemextstat (
  xf_storecode varchar(200) NOT NULL,
  xf_plu varchar(200) NOT NULL,
  xf_dlflag varchar(200),
  xf_lastmodby varchar(200),
  xf_style varchar(200),
  PRIMARY KEY (xf_storecode, xf_plu)
);

CREATE TABLE eb_item_itemtaskrate (
  xf_effectdate datetime,
  xf_plu varchar(200),
  xf_inputvat decimal(18,4)
);

CREATE TABLE eb_item_library (
  xf_itemno varchar(200) NOT NULL,
  eb_amount decimal(18,4),
  eb_bonus decimal(18,4),
  eb_group varchar(200),
  xf_bonus decimal(18,4),
  xf_itemdesci varchar(1000),
  xf_maxexchange decimal(18,4),
  xf_remarks varchar(1000),
  eb_barcode varchar(200),
  xf_aucost decimal(18,4),
  xf_mallid varchar(200),
  xf_status varchar(200),
  xf_suppcode varchar(200),
  xf_photopath varchar(200),
  xf_effectdate datetime,
  xf_cutoffdate datetime,
  PRIMARY KEY (xf_itemno)
);

CREATE TABLE eb_item_movstatloc (
  xf_costballastmodify datetime,
  xf_qohballastupdate datetime,
  xf_costballastupdate datetime,
  xf_costcenter decimal(18,4),
  xf_lastaucostdate datetime,
  xf_qohballastmodify datetime,
  xf_storecode varchar(200)
);

CREATE TABLE eb_item_qtyadjd (
  xf_plu varchar(200),
  xf_qtyadjno decimal(18,4),
  xf_storecode varchar(200),
  xf_adjqty decimal(18,4),
  xf_aucost decimal(18,4)
);

CREATE TABLE eb_item_qtyadjh (
  xf_qtyadjno varchar(200) NOT NULL,
  xf_adjtype varchar(200),
  xf_status varchar(200),
  xf_storecode varchar(200),
  PRIMARY KEY (xf_qtyadjno)
);

CREATE TABLE eb_item_rule (
  eb_itemruleid varchar(200) NOT NULL,
  eb_birthflag varchar(200),
  eb_birthmmflag varchar(200),
  eb_circleid varchar(200),
  eb_daynum varchar(200),
  eb_isdelete varchar(200),
  eb_logic varchar(200),
  eb_type varchar(200),
  eb_week varchar(200),
  xf_fromdate datetime,
  xf_fromvipcardno varchar(200),
  xf_grade varchar(200),
  xf_sex varchar(200),
  xf_shippingtime varchar(200),
  xf_todate datetime,
  xf_tovipcardno varchar(200),
  xf_seq decimal(18,4),
  eb_create_datetime datetime,
  PRIMARY KEY (eb_itemruleid)
);

CREATE TABLE eb_item_rule_involveditem (
  eb_itemruleid varchar(200) NOT NULL,
  xf_itemno varchar(200) NOT NULL,
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  xf_discount decimal(18,4),
  PRIMARY KEY (eb_itemruleid, xf_itemno)
);

CREATE TABLE eb_item_rule_mall (
  eb_itemruleid varchar(200) NOT NULL,
  eb_mallid varchar(200) NOT NULL,
  PRIMARY KEY (eb_itemruleid, eb_mallid)
);

CREATE TABLE eb_item_stkcnt (
  xf_cntqty decimal(18,4),
  xf_plu varchar(200),
  xf_stkno varchar(200),
  xf_storecode varchar(200)
);

CREATE TABLE eb_item_stkimgh (
  xf_stkno varchar(200) NOT NULL,
  xf_status varchar(200),
  xf_stkdate datetime,
  xf_storecode varchar(200),
  PRIMARY KEY (xf_stkno)
);

CREATE TABLE eb_item_stocklock (
  eb_isunlock varchar(200),
  xf_txdate datetime
);

CREATE TABLE eb_item_supptaskrate (
  xf_effectdate datetime,
  xf_inputvat decimal(18,4),
  xf_suppcode varchar(200)
);

CREATE TABLE eb_item_trfind (
  xf_orginqty decimal(18,4),
  xf_plu varchar(200),
  xf_trfinno varchar(200)
);

CREATE TABLE eb_item_trfinh (
  xf_status varchar(200),
  xf_trfindate datetime,
  xf_trfinno varchar(200),
  xf_trfoutno varchar(200),
  xf_version varchar(200)
);

CREATE TABLE eb_item_trfoutd (
  xf_orgoutqty decimal(18,4),
  xf_plu varchar(200),
  xf_trfoutno varchar(200),
  xf_trfoutstore varchar(200),
  xf_actoutqty decimal(18,4)
);

CREATE TABLE eb_item_trfouth (
  xf_trfoutno varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_status varchar(200),
  xf_trfconfirmby varchar(200),
  xf_trfconfirmdate datetime,
  xf_trfinstore varchar(200),
  xf_trfoutdate datetime,
  xf_trfoutstore varchar(200),
  xf_version varchar(200),
  PRIMARY KEY (xf_trfoutno)
);

CREATE TABLE xf_giftbag (
  xf_giftbagid varchar(200) NOT NULL,
  eb_isdelete varchar(200),
  xf_desci varchar(1000),
  PRIMARY KEY (xf_giftbagid)
);

CREATE TABLE xf_giftbag_ext (
  xf_giftbagid varchar(200),
  xf_type varchar(200),
  xf_value decimal(18,4),
  xf_ticketid varchar(200)
);

CREATE TABLE xf_reason (
  xf_reasoncode varchar(200) NOT NULL,
  xf_desci varchar(1000),
  PRIMARY KEY (xf_reasoncode)
);

CREATE TABLE xf_salesgiftledger (
  xf_salesgift_ledgerid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  xf_action varchar(200),
  xf_exchangedate datetime,
  xf_giftbagid varchar(200),
  xf_grade varchar(200),
  xf_parent_id varchar(200),
  xf_remark varchar(1000),
  xf_salesgiftid varchar(200),
  xf_source_id varchar(200),
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200),
  eb_linenum int,
  PRIMARY KEY (xf_salesgift_ledgerid)
);

CREATE TABLE xf_salesgiftledger_gift (
  xf_key varchar(200),
  xf_ledgerid varchar(200),
  xf_qty decimal(18,4),
  xf_salesgift_ledgerid varchar(200),
  xf_type varchar(200),
  xf_value varchar(200)
);

CREATE TABLE xf_salesgiftledger_salesdata (
  eb_storeid varchar(200),
  xf_amount decimal(18,4),
  xf_docno varchar(200),
  xf_salesgift_ledgerid varchar(200),
  xf_tillid varchar(200),
  xf_txdate datetime,
  xf_vipcode varchar(200)
);

CREATE TABLE xf_salesgiftledger_ticketcost (
  xf_salesgift_ledgerid varchar(200),
  xf_txdate datetime,
  eb_storeid varchar(200),
  xf_tillid varchar(200),
  xf_docno varchar(200),
  xf_sales_amount decimal(18,4),
  xf_vipcode varchar(200),
  xf_ticketid varchar(200),
  xf_ticket_amount decimal(18,4),
  eb_serialid varchar(200),
  xf_cost_amount decimal(18,4)
);

CREATE TABLE xf_salesofgift (
  xf_salesofgiftid varchar(200) NOT NULL,
  xf_count_day decimal(18,4),
  xf_count_max decimal(18,4),
  xf_count_month decimal(18,4),
  xf_count_year decimal(18,4),
  xf_salesofgifttypeid varchar(200),
  eb_isdelete varchar(200),
  PRIMARY KEY (xf_salesofgiftid)
);

CREATE TABLE xf_salesofgift_gifttype (
  xf_salesofgift_gifttypeid varchar(200) NOT NULL,
  xf_salesofgift_gifttype_desci varchar(1000),
  PRIMARY KEY (xf_salesofgift_gifttypeid)
);

CREATE TABLE xf_salesofgift_gifttype_ext (
  xf_salesofgift_gifttypeid varchar(200),
  xf_ticketid varchar(200)
);

CREATE TABLE xf_salesofgiftledger (
  eb_id varchar(200) NOT NULL,
  xf_exchange_datetime datetime,
  xf_salesofgiftid varchar(200),
  xf_salesofgifttypeid varchar(200),
  eb_count decimal(18,4),
  xf_vipcode varchar(200),
  xf_action varchar(200),
  xf_parent_id varchar(200),
  PRIMARY KEY (eb_id)
);

CREATE TABLE xf_salesofgiftledger_salesdata (
  eb_id varchar(200),
  eb_storeid varchar(200),
  xf_tillid varchar(200),
  xf_docno varchar(200),
  xf_txdate datetime,
  xf_parent_id varchar(200)
);

CREATE TABLE xf_salesofgiftlevel (
  xf_salesofgiftid varchar(200) NOT NULL,
  xf_amount decimal(18,4) NOT NULL,
  PRIMARY KEY (xf_salesofgiftid, xf_amount)
);

CREATE TABLE xf_salesofgifttype (
  xf_salesofgifttypeid varchar(200) NOT NULL,
  xf_count_day decimal(18,4),
  xf_count_max decimal(18,4),
  xf_count_month decimal(18,4),
  xf_count_year decimal(18,4),
  PRIMARY KEY (xf_salesofgifttypeid)
);

CREATE TABLE xf_tender (
  xf_tenderid varchar(200) NOT NULL,
  eb_isbonus varchar(200),
  xf_issalesgift_ticket varchar(200),
  PRIMARY KEY (xf_tenderid)
);

CREATE TABLE xf_ticket (
  xf_ticketid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_iscommon varchar(200),
  eb_isdelete varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_qoh decimal(18,4),
  eb_qty decimal(18,4),
  eb_use_expirationdate datetime,
  xf_amount decimal(18,4),
  xf_desci varchar(1000),
  xf_disamount decimal(18,4),
  xf_discount decimal(18,4),
  xf_isonshelves varchar(200),
  xf_isreview varchar(200),
  xf_itemno varchar(200),
  xf_remark varchar(1000),
  xf_reviewby varchar(200),
  xf_reviewby_datetime datetime,
  xf_serialpassword varchar(200),
  xf_singlemin_amount decimal(18,4),
  xf_ticketgroupid varchar(200),
  xf_type varchar(200),
  xf_vipown varchar(200),
  eb_use_effectdate datetime,
  xf_antireviewby varchar(200),
  xf_antireviewby_datetime datetime,
  PRIMARY KEY (xf_ticketid)
);

CREATE TABLE xf_ticket_batch (
  xf_batchid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_effectmode varchar(200),
  eb_effectperiod decimal(18,4),
  eb_fromdate datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_qoh decimal(18,4),
  eb_qty decimal(18,4),
  eb_todate datetime,
  eb_use_effectdate datetime,
  eb_use_expirationdate datetime,
  xf_batchname varchar(200),
  xf_isreview varchar(200),
  xf_reviewby varchar(200),
  xf_reviewby_datetime datetime,
  xf_ticketid varchar(200),
  eb_length decimal(18,4),
  eb_isdelete varchar(200),
  xf_antireviewby varchar(200),
  xf_antireviewby_datetime datetime,
  PRIMARY KEY (xf_batchid)
);

CREATE TABLE xf_ticket_batch_ledger (
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_qoh decimal(18,4),
  xf_batchid varchar(200),
  xf_ticketid varchar(200)
);

CREATE TABLE xf_ticketgroup (
  xf_ticketgroupid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_isdelete varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_desci varchar(1000),
  PRIMARY KEY (xf_ticketgroupid)
);

CREATE TABLE xf_ticketledger (
  eb_ledgerid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_serialid varchar(200),
  eb_storeid varchar(200),
  eb_use_effectdate datetime,
  eb_use_expirationdate datetime,
  xf_action varchar(200),
  xf_amount decimal(18,4),
  xf_batchid varchar(200),
  xf_bonus decimal(18,4),
  xf_discount decimal(18,4),
  xf_docno varchar(200),
  xf_gameid varchar(200),
  xf_game_ledgerid varchar(200),
  xf_grade varchar(200),
  xf_itemdocno varchar(200),
  xf_largessid varchar(200),
  xf_mediabusinessid varchar(200),
  xf_parent_docno varchar(200),
  xf_qty decimal(18,4),
  xf_reasoncode varchar(200),
  xf_remark varchar(1000),
  xf_salesgiftid varchar(200),
  xf_salesgift_ledgerid varchar(200),
  xf_serial_type varchar(200),
  xf_source_id varchar(200),
  xf_ticketid varchar(200),
  xf_tillid varchar(200),
  xf_transactionid varchar(200),
  xf_txdatetime datetime,
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_ledgerid)
);

CREATE TABLE xf_ticketserial (
  eb_serialid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_use_effectdate datetime,
  eb_use_expirationdate datetime,
  xf_active varchar(200),
  xf_batchid varchar(200),
  xf_ticketid varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_serialid)
);

CREATE TABLE xf_ticketserial_log (
  eb_logid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_serialid varchar(200),
  eb_use_effectdate datetime,
  eb_use_effectdate_old datetime,
  eb_use_expirationdate datetime,
  eb_use_expirationdate_old datetime,
  PRIMARY KEY (eb_logid)
);

CREATE TABLE xf_transsalesitem (
  xf_txdate datetime NOT NULL,
  eb_storeid varchar(200) NOT NULL,
  xf_tillid varchar(200) NOT NULL,
  xf_docno varchar(200) NOT NULL,
  eb_linenum int NOT NULL,
  xf_amount decimal(18,4),
  xf_plu varchar(200),
  xf_qty decimal(18,4),
  PRIMARY KEY (xf_txdate, eb_storeid, xf_tillid, xf_docno, eb_linenum)
);

CREATE TABLE xf_transsalestender (
  eb_storeid varchar(200),
  xf_amount decimal(18,4),
  xf_docno varchar(200),
  xf_extended varchar(200),
  xf_tenderid varchar(200),
  xf_tillid varchar(200),
  xf_txdate datetime
);

CREATE TABLE xf_transsalestotal (
  xf_bonus decimal(18,4),
  xf_source_id varchar(200),
  xf_photopath varchar(200),
  xf_txdate datetime NOT NULL,
  eb_storeid varchar(200) NOT NULL,
  xf_tillid varchar(200) NOT NULL,
  xf_docno varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_mallid varchar(200),
  xf_bscontractstorecode varchar(200),
  xf_invoiceid varchar(200),
  xf_netamount decimal(18,4),
  xf_parent_docno varchar(200),
  xf_parent_storeid varchar(200),
  xf_parent_tillid varchar(200),
  xf_parent_txdate datetime,
  xf_transactionid varchar(200),
  xf_txdatetime datetime,
  xf_vipcode varchar(200),
  xf_action varchar(200),
  PRIMARY KEY (xf_txdate, eb_storeid, xf_tillid, xf_docno)
);

CREATE TABLE xf_vipgame (
  xf_gameid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_expiry_datetime datetime,
  eb_isdelete varchar(200),
  eb_mallid varchar(200),
  xf_count_day decimal(18,4),
  xf_count_max decimal(18,4),
  xf_count_month decimal(18,4),
  xf_count_year decimal(18,4),
  xf_gamename varchar(200),
  xf_type varchar(200),
  eb_effect_datetime datetime,
  PRIMARY KEY (xf_gameid)
);

CREATE TABLE xf_vipgamegift (
  xf_gamegiftid varchar(200) NOT NULL,
  eb_create_datetime datetime,
  eb_isdelete varchar(200),
  eb_lastmodify_datetime datetime,
  xf_desci varchar(1000),
  xf_remark varchar(1000),
  PRIMARY KEY (xf_gamegiftid)
);

CREATE TABLE xf_vipgamegift_ext (
  xf_ticketid varchar(200),
  xf_gamegiftid varchar(200)
);

CREATE TABLE xf_vipgamegrade (
  xf_gameid varchar(200) NOT NULL,
  xf_grade varchar(200) NOT NULL,
  xf_bonus decimal(18,4),
  PRIMARY KEY (xf_gameid, xf_grade)
);

CREATE TABLE xf_vipgameledger (
  eb_ledgerid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_gamegiftid varchar(200),
  xf_gameid varchar(200),
  xf_playgame_bonus decimal(18,4),
  xf_remark varchar(1000),
  xf_txdate datetime,
  xf_txdatetime datetime,
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_ledgerid)
);

CREATE TABLE xf_vipgameledger_gift (
  xf_key varchar(200),
  xf_ledgerid varchar(200),
  xf_qty decimal(18,4),
  xf_remark varchar(1000),
  xf_type varchar(200),
  xf_value varchar(200)
);

CREATE TABLE xf_vipgametype (
  xf_gamegiftid varchar(200),
  xf_gameid varchar(200),
  xf_value decimal(18,4)
);

CREATE TABLE xf_viplargess (
  xf_largessid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_count decimal(18,4),
  eb_effectdate datetime,
  eb_expirationdate datetime,
  eb_isdelete varchar(200),
  eb_lastmodifyby varchar(200),
  xf_active varchar(200),
  xf_bonus decimal(18,4),
  xf_desci varchar(1000),
  xf_largesstype varchar(200),
  xf_ticketid varchar(200),
  eb_lastmodify_datetime datetime,
  PRIMARY KEY (xf_largessid)
);

CREATE TABLE xf_viplargess_mall (
  xf_largessid varchar(200) NOT NULL,
  eb_mallid varchar(200) NOT NULL,
  PRIMARY KEY (xf_largessid, eb_mallid)
);

-- On-hand quantity per store and item, read from the store stock table.
CREATE VIEW xf_v_qoh AS SELECT xf_storecode, xf_plu, xf_qoh FROM eb_item_itemext;
